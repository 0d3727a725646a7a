// Stand-in for the Honeywell AIDC barcode reader SDK: delivers the scans the launcher feeds it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Honeywell.AIDC.CrossPlatform
{
    public class BarcodeReaderBase
    {
        public class Result
        {
            public enum Codes { SUCCESS, READER_ALREADY_OPENED }

            public Codes Code { get; set; }
        }
    }

    public class BarcodeReaderInfo
    {
        public string ScannerName { get; set; }
    }

    public class BarcodeDataArgs : EventArgs
    {
        public string SymbologyName { get; set; }
        public string Data { get; set; }
    }

    public class SettingKeys
    {
        public string DatamatrixEnabled => "DatamatrixEnabled";
        public string Code128Enabled => "Code128Enabled";
        public string QrCodeEnabled => "QrCodeEnabled";
    }

    public class BarcodeReader : BarcodeReaderBase
    {
        private const string InternalScanner = "Internal";
        private static readonly List<BarcodeReader> opened = new List<BarcodeReader>();

        /// <summary>
        /// The name and context are ignored. Unlike the SDK, which opens only the named scanner,
        /// every reader here gets every scan.
        /// </summary>
        public BarcodeReader(string name, Android.Content.Context context)
        {
        }

        public SettingKeys SettingKeys { get; } = new SettingKeys();
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        public event EventHandler<BarcodeDataArgs> BarcodeDataReady;

        /// <summary>The device has the built-in reader only when its maker is Honeywell.</summary>
        public static Task<IList<BarcodeReaderInfo>> GetConnectedBarcodeReaders(Android.Content.Context context)
        {
            IList<BarcodeReaderInfo> readers = new List<BarcodeReaderInfo>();
            if (string.Equals(Android.OS.Build.Manufacturer, "honeywell", StringComparison.OrdinalIgnoreCase))
                readers.Add(new BarcodeReaderInfo { ScannerName = InternalScanner });
            return Task.FromResult(readers);
        }

        public Task<Result> OpenAsync()
        {
            lock (opened)
            {
                var code = opened.Contains(this) ? Result.Codes.READER_ALREADY_OPENED : Result.Codes.SUCCESS;
                if (code == Result.Codes.SUCCESS)
                    opened.Add(this);
                return Task.FromResult(new Result { Code = code });
            }
        }

        /// <summary>
        /// Settings are only stored. Scan reports whatever symbology it is given, whether or not
        /// that symbology is enabled.
        /// </summary>
        public Task<Result> SetAsync(IDictionary<string, object> settings)
        {
            foreach (var setting in settings)
                this.settings[setting.Key] = setting.Value;
            return Task.FromResult(new Result { Code = Result.Codes.SUCCESS });
        }

        /// <summary>Launcher hook: the hardware scanner reads a code; every open reader reports it. Returns how many did.</summary>
        public static int Scan(string symbologyName, string data)
        {
            BarcodeReader[] readers;
            lock (opened)
                readers = opened.ToArray();
            var args = new BarcodeDataArgs { SymbologyName = symbologyName, Data = data };
            foreach (var reader in readers)
                reader.BarcodeDataReady?.Invoke(reader, args);
            return readers.Length;
        }
    }
}
