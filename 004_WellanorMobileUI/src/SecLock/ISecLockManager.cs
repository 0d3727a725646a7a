/*
 * Lock operations called by SecLockAction, each returning a SecLockData whose Id, Data and
 * Exception decide what gets reported. Lock payloads are raw bytes decoded from Base64, and in
 * SecLockAction employeeNo receives the user's Name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.SecLock
{
    public interface ISecLockManager
    {
        Task<SecLockData> Submit(byte[] generalLockData, List<byte[]> equipmentLockData, byte[] orderLockData, string employeeNo);

        Task<SecLockData> CorrectSubmission(string id, byte[] generalLockData, byte[] orderLockData, string employeeNo);

        Task<SecLockData> Pickup(byte[] generalLockData, List<byte[]> equipmentLockData, byte[] orderLockData, string employeeNo, bool force, string siteCode);

        Task<SecLockData> CorrectPickup(string id, byte[] generalLockData, byte[] orderLockData, string employeeNo);

        Task<SecLockData> Identify(byte[] generalLockData);

        Task<SecLockData> Register(byte[] generalLockData, List<byte[]> equipmentLockData, string employeeNo, string siteCode);

        Task<SecLockData> UnregisterAsync(string siteNo, string employeeNo, byte[] generalLockData);
    }
}
