using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: registers the layouts, loads LaunchPage and plays typed commands on simulated time.
public static class Program
{
    public static void Main(string[] args)
    {
        Layouts.RegisterAll();
        SceneManager.LoadScene("LaunchPage");
        Engine.Frame();
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : System.Console.In;
        Player player = new Player();
        string line;
        while ((line = input.ReadLine()) != null) player.Run(line);
    }
}
