// The start: `dotnet run --project start -- [Scene]` opens the game at a scene (Home by default) in the console host.
public static class Program
{
    public static void Main (string[] args)
    {
        Settings.Apply ();
        Settings.EnsureServer ();
        Scenes.Open (args.Length > 0 ? args [0] : "Home");
        Host.Run ();
    }
}
