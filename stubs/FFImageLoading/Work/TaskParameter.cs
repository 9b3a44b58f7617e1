// Stand-in for FFImageLoading.Work.TaskParameter: what to load (from ImageService.LoadUrl).
namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        public TaskParameter(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
