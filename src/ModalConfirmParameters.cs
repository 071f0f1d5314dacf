/// <summary>
/// What ModalConfirm shows, and what its confirm button calls.
/// </summary>
[System.Serializable]
public class ModalConfirmParameters
{
    public string text;
    public string confirmText;
    public string cancelText;
    public System.Action onConfirm;
}
