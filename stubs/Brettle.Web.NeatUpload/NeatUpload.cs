// Stand-in for Brettle.Web.NeatUpload, the upload controls that no registry serves here.
// Only what Page_File_Add uses; the upload itself is handed on to System.Web's FileUpload.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Brettle.Web.NeatUpload
{
    public enum MoveToOptions
    {
        Overwrite
    }

    /// <summary>
    /// File input: FileName comes from FileUpload; the posted file is saved by MoveTo.
    /// </summary>
    public class InputFile : FileUpload
    {
        public int ContentLength
        {
            get { return HasFile ? PostedFile.ContentLength : 0; }
        }

        public void MoveTo(string path, MoveToOptions options)
        {
            PostedFile.SaveAs(path);
        }
    }

    /// <summary>
    /// Upload progress bar: draws nothing.
    /// </summary>
    public class ProgressBar : Control
    {
    }
}
