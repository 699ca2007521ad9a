/*
 * Covers three shared helpers. Mail is sent and then read back from a folder of delivered
 * messages, both with the default sender and with a given one, and refused or malformed recipients
 * must fail. Text is encrypted and decrypted with either value of the flag. A thumbnail is made
 * from a generated image while keeping its aspect ratio.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using DORROVIA.OBDEREL.BusinessLogicLayer;
using Xunit;

public class MailCryptoImageTests
{
    /// <summary>
    /// Polls the folder named by the SHOP_MAILBOX environment variable up to 100 times, 100 ms
    /// apart (about 10 seconds), for a message containing the subject header. If none arrives it
    /// throws `TimeoutException`.
    /// </summary>
    private static string Delivered(string subject)
    {
        string folder = Environment.GetEnvironmentVariable("SHOP_MAILBOX");
        for (int i = 0; i < 100; i++)
        {
            string found = Directory.GetFiles(folder).Select(File.ReadAllText).FirstOrDefault(m => m.Contains("Subject: " + subject));
            if (found != null)
                return found;
            Thread.Sleep(100);
        }
        throw new TimeoutException("no message " + subject);
    }

    [Fact]
    public void SendMail()
    {
        var result = Db.Result();
        new Mail { MailTo = "buyer@example.com", MailSubject = "Order RE1", MailBody = "<b>Thank you</b>" }.SendMail(ref result);
        Assert.True(result.success);
        string message = Delivered("Order RE1");
        // Without a sender argument the mail goes out from the default sender, with a copy to the
        // Cc address, as an HTML body.
        Assert.Contains("X-MailFrom: shop@example.com", message);
        Assert.Contains("To: buyer@example.com", message);
        Assert.Contains("Cc: copy@example.com", message);
        Assert.Contains("text/html", message);
        Assert.Contains("<b>Thank you</b>", message);

        new Mail { MailTo = "buyer@example.com", MailSubject = "Reply", MailBody = "Price" }.SendMail(ref result, "sales@example.com");
        Assert.Contains("X-MailFrom: sales@example.com", Delivered("Reply"));

        // A non-ASCII address is refused, and so is a malformed one; each failure is reported as
        // success false rather than thrown.
        new Mail { MailTo = "josé@example.com", MailSubject = "Refused", MailBody = "Hi" }.SendMail(ref result);
        Assert.False(result.success);
        new Mail { MailTo = "not an address", MailSubject = "Malformed", MailBody = "Hi" }.SendMail(ref result, "sales@example.com");
        Assert.False(result.success);
    }

    [Fact]
    public void EncryptAndDecrypt()
    {
        string hashed = CryptorEngine.Encrypt("card 4111", true);
        string plain = CryptorEngine.Encrypt("card 4111", false);
        // The two flag values give different ciphertexts, and each decrypts back to the text with
        // the same flag.
        Assert.NotEqual(hashed, plain);
        Assert.Equal("card 4111", CryptorEngine.Decrypt(hashed, true));
        Assert.Equal("card 4111", CryptorEngine.Decrypt(plain, false));
    }

    [Fact]
    public void Thumbnails()
    {
        string source = Path.GetTempFileName(), thumb = Path.GetTempFileName(), small = Path.GetTempFileName();
        using (var image = new Bitmap(400, 200))
            image.Save(source, System.Drawing.Imaging.ImageFormat.Png);
        // A 400×200 image fitted into a 100×100 box becomes 100×50, keeping the 2:1 ratio, and is
        // saved as JPEG.
        new Common().createThumbnailImage(source, thumb, 100, 100);
        using (var image = Image.FromFile(thumb))
        {
            Assert.Equal(new Size(100, 50), image.Size);
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
        }
        // Fitting the 100×50 image into a 300×300 box leaves it at 100×50, so images are not
        // enlarged.
        new Common().createThumbnailImage(thumb, small, new Size(300, 300));
        using (var image = Image.FromFile(small))
            Assert.Equal(new Size(100, 50), image.Size);
    }
}
