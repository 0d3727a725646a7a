/*
 * Hook holding a UserContext whose Extend method acts on a Message.
 */
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Extensions
{
    public interface IMessageExtension
    {
        UserContext Context
        {
            get;
            set;
        }

        void Extend(Message message);
    }
}
