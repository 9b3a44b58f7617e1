/*
 * Shows text to the user and returns the answer as an integer.
 */
namespace MiviLio.Services
{
    public interface IPromptService
    {
        int Prompt(string text);
    }
}
