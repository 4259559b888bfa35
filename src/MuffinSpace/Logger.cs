/*
 * Console logging helpers. LogError also stores its state in the static ProgramErrorState, so
 * later code can see that a critical error happened; each call overwrites the previous state.
 * LogPhase frames a message with === markers.
 */
using System;
using OpenTK;

namespace MuffinSpace
{
    public static class Logger
    {
        public enum ErrorState
        {
            ENGINE_RUNNING,
            CRITICAL_PROGRAM_ERROR
        }

        public static ErrorState ProgramErrorState = ErrorState.ENGINE_RUNNING;

        public static void LogInfo(string message)
        {
            Console.WriteLine(message);
        }

        public static void LogPhase(string message)
        {
            Console.WriteLine("=== " + message + " ===");
        }

        public static void LogError(ErrorState state, string message)
        {
            ProgramErrorState = state;
            Console.WriteLine("ERROR: " + message);
        }

        public static string PrintVec3(Vector3 v)
        {
            return "(" + v.X + ", " + v.Y + ", " + v.Z + ")";
        }
    }
}
