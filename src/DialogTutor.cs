/// <summary>
/// The tutorial's hint dialog (one OK button).
/// </summary>
public class DialogTutor : Dialog
{
}
