namespace MelmeTro.SchedulerOps
{
    public partial class ListTasks
    {
        internal static System.Guid CreateGuid(int key1, int key2) {
            return System.Guid.NewGuid();
        }
    }
}
