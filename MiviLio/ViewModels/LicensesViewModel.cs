/*
 * Gives the licenses page a localized title and its fixed license text, both read from the
 * resources once at construction.
 */
using MiviLio.Resx;
using MiviLio.Services;

namespace MiviLio.ViewModels
{
    public class LicensesViewModel : BaseViewModel
    {
        private string _content;
        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        public LicensesViewModel(IExceptionService exceptionService) : base(exceptionService)
        {
            Title = AppResources.Licenses;
            Content = AppResources.LicensesContent;
        }
    }
}
