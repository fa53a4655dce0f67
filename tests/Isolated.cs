using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

// The game keeps static state (singletons, loaded tables, the engine stand-in's scene), so each
// test body runs in a fresh load of the game, the host and these tests, with an empty save folder.
public static class Isolated
{
    // Several bodies share the save folder: runs of the program with a restart between them.
    public static void Run(params Action[] bodies)
    {
        string dir = Path.Combine(Path.GetTempPath(), "blockpuzzle-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        foreach (Action body in bodies)
            RunFresh(body);
    }

    static void RunFresh(Action body)
    {
        try
        {
            Assembly tests = new FreshLoad().LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
            Type type = tests.GetType(body.Method.DeclaringType.FullName);
            // A lambda that captures nothing lives on the compiler's singleton "<>9".
            object target = body.Target == null ? null : type.GetField("<>9").GetValue(null);
            try
            {
                type.GetMethod(body.Method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", null);
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
        }
    }

    class FreshLoad : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            if (name.Name != "Game" && name.Name != "Host" && name.Name != "Tests")
                return null;
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }
}
