namespace DORBENO.Core.DTO
{
    /// <summary>
    /// ButtonListItemDTO is a Data Transfer Object.
    /// </summary>
    public class ButtonListItemDTO
    {
        /// <summary>
        /// General constructor for initializing flowchart buttons.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="value">The value of the button. This can be anything you want, but it is often an enum number, an ID, or similar.</param>
        /// <param name="allowedToClick">Whether it should be possible to click on the button or not.</param>
        public ButtonListItemDTO(string name, string value, bool allowedToClick, int index)
        {
            this.Name = name;
            this.Value = value;
            this.AllowedToClick = allowedToClick;
            // Index is stored as passed; nothing here checks it for range or uniqueness.
            this.Index = index; 
        }

        /// <summary>
        /// All values are fixed by the constructor, and the private setters mean a button with
        /// different state needs a new instance.
        /// </summary>
        public string Name { get; private set; }
        public string Value { get; private set; }
        public bool AllowedToClick { get; private set; }
        
        public int Index { get; private set; }
    }
}
