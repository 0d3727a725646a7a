/*
 * Handles the "seclock" script action. It decodes Base64 lock payloads from the parameters, calls
 * the ISecLockManager operation named by "func", serializes the returned SecLockData to JSON and
 * reports it through IActionHandler under the caller's "actionref". Payloads are decoded before
 * dispatch, so an invalid Base64 value in "general", "order" or "equipments" throws even for an
 * operation that ignores it. Absent keys become null. The current identification is cast to User,
 * and its Name is passed as the employee number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.SecLock;
using Unity;

namespace Wellanor.Mobile.UI.Action
{
    public class SecLockAction : AbstractAction
    {
        public SecLockAction(UserContext context) : base(context)
        {
        }

        public override string Name => "seclock";

        public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
        {
            ISecLockManager secLockManager = Context.Container.Resolve<ISecLockManager>();
            List<byte[]> equipmentLockData = parameters.ContainsKey("equipments") ? CreateEquipmentLockDatas(parameters["equipments"]) : null;
            byte[] generalLockData = parameters.ContainsKey("general") ? Convert.FromBase64String(parameters["general"]) : null;
            byte[] orderLockData = parameters.ContainsKey("order") ? Convert.FromBase64String(parameters["order"]) : null;

            if (parameters.GetFuncParameter().Equals("submit"))
            {
                // Every operation except the two identify branches needs Context.Identification to
                // be a User; otherwise the cast throws InvalidCastException.
                SecLockData content = await secLockManager.Submit(generalLockData, equipmentLockData, orderLockData, ((User)Context.Identification).Name);
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
            else if (parameters.GetFuncParameter().Equals("correctSubmission"))
            {
                SecLockData content = await secLockManager.CorrectSubmission(parameters["id"], generalLockData, orderLockData, ((User)Context.Identification).Name);
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
            else if (parameters.GetFuncParameter().Equals("pickup"))
            {
                // "force" must be the text true or false, in any letter case; any other value
                // makes bool.Parse throw FormatException.
                bool forcePickup = bool.Parse(parameters["force"]);
                SecLockData content = await secLockManager.Pickup(generalLockData, equipmentLockData, orderLockData, ((User)Context.Identification).Name, forcePickup, "");
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
            else if (parameters.GetFuncParameter().Equals("correctPickup"))
            {
                SecLockData content = await secLockManager.CorrectPickup(parameters["id"], generalLockData, orderLockData, ((User)Context.Identification).Name);
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
            else if (parameters.GetFuncParameter().Equals("identify"))
            {
                SecLockData content = await secLockManager.Identify(generalLockData);
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
            else if (parameters.GetFuncParameter().Equals("identifyAndroid"))
            {
                // Makes the same call and sends the same reply as the "identify" branch.
                SecLockData content = await secLockManager.Identify(generalLockData);
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
            else if (parameters.GetFuncParameter().Equals("register"))
            {
                SecLockData content = await secLockManager.Register(generalLockData, equipmentLockData, ((User)Context.Identification).Name, "");
                string json = JsonConvert.SerializeObject(content);
                await SendLockData(parameters["actionref"], content, json);
            }
        }

        /// <summary>
        /// Sends a result only when it carries both an Id and Data; a null result, or one missing
        /// either value, is dropped silently, with nothing reported or saved.
        /// </summary>
        private async Task SendLockData(string reference, SecLockData lockData, string json)
        {
            if (lockData != null && lockData.Id != null && lockData.Data != null)
            {
                if (!string.IsNullOrEmpty(lockData.Exception))
                {
                    // Each of the characters colon, double quote, both braces, single quote,
                    // newline and backslash is replaced with a space, one character at a time; for
                    // example, Error: "x" becomes Error, three spaces, x and a trailing space.
                    string cleanedError = new[] { ':', '"', '{', '}', '\'', '\n', '\\' }.Aggregate(lockData.Exception, (c1, c2) => c1.Replace(c2, ' '));
                    // Failures are sent under the fixed reference "Exception" instead of
                    // actionref, and they are not saved.
                    await Context.Container.Resolve<IActionHandler>().OnSecLockAction("Exception", lockData.Id, cleanedError);
                }
                else
                {
                    await Context.Container.Resolve<IActionHandler>().OnSecLockAction(reference, lockData.Id, json);
                    // Only successful results are stored through SaveMessage, and only after the
                    // handler has been notified.
                    Context.SaveMessage(lockData);
                }
            }
        }

        /// <summary>
        /// Splits on commas and Base64-decodes each piece in order; one invalid piece throws
        /// FormatException, and no list is returned.
        /// </summary>
        private List<byte[]> CreateEquipmentLockDatas(string lockData)
        {
            List<byte[]> result = new List<byte[]>();
            foreach (string data in lockData.Split(','))
            {
                result.Add(Convert.FromBase64String(data));
            }
            return result;
        }
    }

}
