/// <summary>
/// Scene singleton holding one switch, on by default, that turns voice chat on.
/// </summary>
public class ModuleManager : SingletonMonoBehaviour<ModuleManager>
{
    public bool voiceChat = true;
}
