using System;





namespace ControllerApp.Views.Popups

{
    /// <summary>

    /// For passing options to the AddEditUserAccessPopup constructor

    /// </summary>

    public class AddEditUserAccessPopupOptions

    {

        /// <summary>

        /// Text to be pre-populated in the entry field.

        /// </summary>

        public string EntryText { get; set; }



        /// <summary>

        /// Description text to be pre-populated in the entry field.

        /// </summary>

        public string EntryDescriptionText { get; set; }



        /// <summary>

        /// Message that appears if the required entry validation fails.

        /// </summary>

        public string RequiredValidationMessage { get; set; } = "Field is required";



        /// <summary>

        /// Callback function that will be invoked with relevant information about the currently active context when the user taps done.

        /// </summary>

        public Action<string, string> Callback { get; set; }

    }

}
