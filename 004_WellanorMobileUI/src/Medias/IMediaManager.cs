/*
 * Camera and speech contract. Several TakePicture variants return a Media for a reference and a
 * target width and height, some adding a quality, a document type or a line number.
 * SavePictureToDisk writes a Media under a filename, and SpeechControl returns a Speech.
 */
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Medias
{
    public interface IMediaManager
    {
        Task<Media> TakePicture(string reference, int width, int height);

        // ohne Brand!
        Task<Media> TakePictureScaleQual(string reference, int width, int height, int? quality);

        Task SavePictureToDisk(string filename, Media media);

        Task<Media> TakePictureWithBrand(string reference, int width, int height, string documentType);

        Task<Media> TakePictureWithBrand(string reference, int width, int height, string documentType, string lineNo);

        Task<Media> TakePictureWithBrandAndroid11(string reference, int width, int height, string documentType);

        Task<Media> TakePictureWithBrandAndroidTest(string reference, int width, int height, string documentType);

        Task<Speech> SpeechControl();
    }
}
