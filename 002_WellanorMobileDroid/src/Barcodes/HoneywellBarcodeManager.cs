/*
 * Adapts a reader from the Honeywell AIDC cross-platform library to IBarcodeManager, or falls back
 * to a DummyBarcodeManager at startup. The constructor creates the reader and attaches the data
 * handler. It then opens and configures the reader on a background task without waiting, so
 * Enabled reads false until that setup succeeds or EnableScanner is called. Decoded scans are
 * passed on only while the flag is set. The registrar registers one instance in the Unity
 * container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Honeywell.AIDC.CrossPlatform;
using Wellanor.Mobile.UI.Barcodes;
using Unity;

namespace Wellanor.Mobile.Droid.Barcodes 
{ 
    public class HoneywellBarcodeManager : IBarcodeManager
    {
        private BarcodeReader barcodeReader;
        private string barcodeReaderName;
        /// <summary>
        /// The single gate for forwarding scans. It is written by Initialize, EnableScanner and
        /// DisableScanner, and read by the data handler, with no locking.
        /// </summary>
        private bool enabled;

        public HoneywellBarcodeManager(string barcodeReaderName)
        {
            this.barcodeReaderName = barcodeReaderName;
            this.barcodeReader = new BarcodeReader(barcodeReaderName, Android.App.Application.Context);
            this.barcodeReader.BarcodeDataReady += BarcodeReader_BarcodeDataReady;

            // The constructor does not await this task. A failure inside Initialize shows only as
            // Enabled staying false.
            Task.Run(async () =>
            {
                await Initialize();
            });
        }

        private async Task Initialize()
        {
            var openResult = await this.barcodeReader.OpenAsync();
            // A reader that is already open is treated like a fresh open, so it is still
            // configured. Any other result code leaves the manager disabled.
            if(openResult.Code == BarcodeReaderBase.Result.Codes.SUCCESS || openResult.Code == BarcodeReaderBase.Result.Codes.READER_ALREADY_OPENED)
            {
                var settings = new Dictionary<string, object>
                {
                    { barcodeReader.SettingKeys.DatamatrixEnabled, true },
                    { barcodeReader.SettingKeys.Code128Enabled, true },
                    { barcodeReader.SettingKeys.QrCodeEnabled, true },
                    { "TRIG_SCAN_MODE", "continuous" },
                    { "DPR_LAUNCH_BROWSER", false }
                };
                var result = await barcodeReader.SetAsync(settings);
                if (result.Code == BarcodeReaderBase.Result.Codes.SUCCESS)
                {
                    enabled = true;
                }
            }
        }

        public bool Enabled => enabled;
        public string Id => barcodeReaderName;

        public event EventHandler<BarcodeEventArgs> OnBarcodeReceived;

        public void CleanUp()
        {
        }

        /// <summary>
        /// Only the flag changes. The reader stays open and keeps decoding, and the handler
        /// discards what it reports.
        /// </summary>
        public Task DisableScanner()
        {
            enabled = false;
            return Task.CompletedTask;
        }

        public Task EnableScanner()
        {
            enabled = true;
            return Task.CompletedTask;
        }

        private void BarcodeReader_BarcodeDataReady(object er, BarcodeDataArgs e)
        {
            if (Enabled && this.OnBarcodeReceived != null)
            {
                this.OnBarcodeReceived.Invoke(this, new BarcodeEventArgs()
                {
                    Barcode = new Barcode()
                    {
                        Text = e?.Data,
                        Format = e?.SymbologyName
                    }
                });
            }
        }
    }

    public class DroidBarcodeManagerRegistrar
    {
        public static async Task RegisterDefault(Unity.UnityContainer container)
        {
            string deviceId = null;
            // Try to detect Honeywell
            if (await TryHoneywell() is string str)
            {
                // Reached only when TryHoneywell returned a name. A null result, from no reader or
                // an error, selects the dummy manager.
                container.RegisterInstance<IBarcodeManager>(new HoneywellBarcodeManager(str));
            }
            else
            {
                container.RegisterInstance<IBarcodeManager>(new DummyBarcodeManager());
            }
        }

        /// <summary>
        /// Returns the ScannerName of the first listed reader. A null or empty list gives null, and
        /// so does any exception from the query, which is swallowed.
        /// </summary>
        public static async Task<string> TryHoneywell()
        {
            try
            {
                var barcodeReaderInfoList = await BarcodeReader.GetConnectedBarcodeReaders(Android.App.Application.Context);
                if (barcodeReaderInfoList != null && barcodeReaderInfoList.Count >= 1)
                {
                    return barcodeReaderInfoList[0].ScannerName;
                }
            }
            catch
            {
            }
            return null;
        }
    } 
}
