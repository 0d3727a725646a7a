/*
 * Internal response type with no members beyond the base response and no data contract.
 */
namespace Wellanor.Mobile.Model.Service
{
    class CheckAndroidUpdateResponse : BaseResponse
    {
        public CheckAndroidUpdateResponse() { }
    }
}
