/*
 * Carries the texts of a two-choice prompt and a callback that receives the answer as a bool.
 */
using System;

namespace MiviLio.Entities
{
    public class PromptData
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string CancelText { get; set; }
        public string AcceptText { get; set; }
        public Action<bool> Callback { get; set; }
    }
}
