/*
 * Stages of an upload, from deleting through packaging to uploaded.
 */
namespace Nordator.Mobile.SmartMeasure.Data
{
    public enum UploadState
    {
        None, 
        Deleting,
        CreatingPackage, 
        Uploading, 
        Uploaded,
        Open
    }
}
