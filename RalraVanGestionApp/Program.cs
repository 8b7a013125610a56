namespace RalraVan.Gestion.App
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.Error.WriteLine("The start is not written yet (issue 9).");
            return 1;
        }
    }
}
