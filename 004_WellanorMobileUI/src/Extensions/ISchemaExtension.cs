/*
 * Hook holding a UserContext whose Extend method acts on a Schema.
 */
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Extensions
{
    public interface ISchemaExtension
    {
        UserContext Context
        {
            get;
            set;
        }

        void Extend(Schema schema);
    }
}
