namespace TorraRex.SWinput
{
    /// <summary>
    /// Takes the input model that SWInputController gathers each frame.
    /// </summary>
    public interface IInputReceiver
    {
        void ReceiveSWInputModel(SWInputModel model);
    }
}
