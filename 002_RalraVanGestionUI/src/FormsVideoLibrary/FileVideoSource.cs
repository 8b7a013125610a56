namespace RalraVan.Gestion.UI.FormsVideoLibrary
{
    /// <summary>
    /// A video kept in a file on the device.
    /// </summary>
    public class FileVideoSource
    {
        public string File { get; set; }
    }
}
