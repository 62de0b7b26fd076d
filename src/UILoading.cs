/// <summary>
/// Loading dialog with no behavior beyond UIDialog's own.
/// </summary>
public class UILoading : UIDialog
{
}
