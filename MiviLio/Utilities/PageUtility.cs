/*
 * Gives pages two UI helpers: an exception service that shows each error as an alert, and a prompt
 * channel over MessagingCenter. A sender calls SendPrompt with PromptData. A page that called
 * RegisterPrompt with the same sender type and message name then shows the alert and passes the
 * user's answer to the data's callback.
 */
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using System;
using Xamarin.Forms;

namespace MiviLio.Utilities
{
    public static class PageUtility
    {
        private static void HandleException(ContentPage page, Exception ex)
        {
            // The alert is queued onto the main thread, so it is shown from there whichever thread
            // reports the exception.
            Device.BeginInvokeOnMainThread(async () =>{
                await page.DisplayAlert(AppResources.Error, ex.ToString(), AppResources.Okay);
            });
        }

        public static UiExceptionService GetUiExceptionService(this ContentPage page)
        {
            return new UiExceptionService(ex => HandleException(page, ex));
        }

        public static void RegisterPrompt<TSender,TPage>(this TPage instance, string message = "PromptData") where TSender:class where TPage : Page
        {
            MessagingCenter.Subscribe<TSender, PromptData>(instance, message, async (sender, promptInfo) =>
            {
                // Without accept text only one button is shown, so the callback always receives
                // false.
                if (string.IsNullOrEmpty(promptInfo.AcceptText))
                {
                    await instance.DisplayAlert(promptInfo.Title, promptInfo.Message, promptInfo.CancelText);
                    promptInfo?.Callback?.Invoke(false);
                } else
                {
                    var answer = await instance.DisplayAlert(promptInfo.Title, promptInfo.Message, promptInfo.AcceptText, promptInfo.CancelText);
                    promptInfo?.Callback?.Invoke(answer);
                }
            });
        }

        public static void SendPrompt<TSender>(TSender instance, PromptData promptData, string message = "PromptData") where TSender : class
        {
            MessagingCenter.Send<TSender, PromptData>(instance, message, promptData);
        }
    }
}
