namespace Wellanor.Mobile.Model
{
    /// <summary>
    /// A contact read from the phone's address book.
    /// </summary>
    public class PhoneContact
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
