using NotificationServiceBLL;
using Xunit;

namespace HRSuite.Tests
{
    public class NotificationServiceTests
    {
        [Fact]
        public void StoredPasswordDecryptsBackToWhatWasSaved()
        {
            var stored = EncryptAndDecrypt.Encrypt("p@ss كلمة");
            Assert.NotEqual("p@ss كلمة", stored);
            Assert.Equal("p@ss كلمة", EncryptAndDecrypt.Decrypt(stored));
        }

        [Fact]
        public void TextThatIsNotCipherComesBackAsItIs()
        {
            Assert.Equal("plain-text", EncryptAndDecrypt.Decrypt("plain-text"));
        }
    }
}
