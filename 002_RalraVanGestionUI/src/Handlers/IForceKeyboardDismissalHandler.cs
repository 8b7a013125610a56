namespace RalraVan.Gestion.UI.Handlers
{
    /// <summary>
    /// Hides the soft keyboard; each phone head implements and registers it.
    /// </summary>
    public interface IForceKeyboardDismissalHandler
    {
        void DismissKeyboard();
    }
}
