// Stand-in for UnityEngine's Application, Screen and Debug (the engine is not on this machine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        // The data folder: GAME_DATA_DIR, by default "data" in the current directory.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // The last address OpenURL was asked to open (not in the engine; for the host and tests).
        public static string lastOpenedURL;

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.Out.WriteLine("Opening " + url);
        }

        // Sends OnApplicationQuit to the live behaviours and ends the player loop.
        public static void Quit()
        {
            foreach (Component c in PlayerLoop.live.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                    PlayerLoop.Send(c, "OnApplicationQuit");
            PlayerLoop.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        // Errors and exceptions logged since the last PlayerLoop.Reset (not in the engine; for tests).
        public static readonly List<string> errors = new List<string>();

        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            errors.Add(exception.ToString());
            Console.Error.WriteLine(exception);
        }
    }
}
