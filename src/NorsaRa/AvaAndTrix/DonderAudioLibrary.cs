namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// Donder's voice clips, looked up the same way by the Filename column of the Donder sheets and
    /// the Bla column of the combination sheets.
    /// </summary>
    public class DonderAudioLibrary : DialogueDatabase
    {
    }
}
