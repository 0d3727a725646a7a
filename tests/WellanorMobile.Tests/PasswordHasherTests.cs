using Wellanor.Mobile.Api;
using Xunit;

namespace WellanorMobile.Tests
{
    public class PasswordHasherTests
    {
        [Fact]
        public void CreateHashesOnceAndKeepsAHash()
        {
            var hash = PasswordHasher.Create("secret");
            Assert.Equal("$V1$K7gNU3sdo+OL0wNhqoVWhr3g6s1xYv72ol/pe/Unols=", hash);
            // Create returns an existing hash unchanged, so hashing a stored hash again gives the
            // same string.
            Assert.Equal(hash, PasswordHasher.Create(hash));
            Assert.False(PasswordHasher.IsHashedPassword(null));
        }
    }
}
