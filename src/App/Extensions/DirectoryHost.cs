namespace App.Extensions
{
    internal interface DirectoryHost
    {
        void ExecuteWithDelay(int delay = 1000);
    }
}
