/*
 * Holds the error state that the window binds to, as a flag plus a display message that change
 * together through Prism change notification.
 */
using Prism.Mvvm;

namespace CyneRix.UpdaterApp.ViewModels
{
    public class Error : BindableBase
    {
        private bool hasError;
        private string errorMessage;

        public bool HasError
        {
            get => hasError; 
            private set => SetProperty(ref hasError, value); 
        }

        public string ErrorMessage
        {
            get => errorMessage;
            private set => SetProperty(ref errorMessage, value); 
        }

        /// <summary>
        /// The message is set before HasError so that anything reacting to the flag already sees
        /// the new text.
        /// </summary>
        public void UpdateError(string message)
        {
            ErrorMessage = $"Oops, something went wrong during update.\nError: {message}";
            HasError = true;
        }

        public void ClearError()
        {
            ErrorMessage = string.Empty;
            HasError = false;
        }
    }
}
