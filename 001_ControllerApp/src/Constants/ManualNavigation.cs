namespace ControllerApp.Constants
{
    /// <summary>
    /// A card typed in the manual input popup: the text as typed and the card bytes.
    /// </summary>
    public class ManualNavigation
    {
        public ManualNavigation(string representation, byte[] card)
        {
            Representation = representation;
            Card = card;
        }

        public string Representation { get; }

        public byte[] Card { get; }
    }
}
