// Stand-in for the gamepads these machines lack: a .NET startup hook (DOTNET_STARTUP_HOOKS) that,
// before Main, attaches four SDL virtual game controllers to the same libSDL2 that MonoGame
// loads, so GamePad.GetState(One..Four) reads connected and neutral. The keyboard still drives
// the game through its own KeyInput and InputState.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal class StartupHook
{
    const uint SDL_INIT_JOYSTICK = 0x200;
    const uint SDL_INIT_GAMECONTROLLER = 0x2000;
    const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

    delegate int SDL_Init(uint flags);
    delegate int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

    public static void Initialize()
    {
        // The places MonoGame looks for SDL, in its order.
        string dir = AppContext.BaseDirectory;
        string[] candidates =
        {
            Path.Combine(dir, "x64", "libSDL2-2.0.so.0"),
            Path.Combine(dir, "runtimes", "linux-x64", "native", "libSDL2-2.0.so.0"),
            Path.Combine(dir, "libSDL2-2.0.so.0"),
            "libSDL2-2.0.so.0",
        };
        foreach (string candidate in candidates)
        {
            IntPtr sdl;
            if (NativeLibrary.TryLoad(candidate, out sdl))
            {
                Marshal.GetDelegateForFunctionPointer<SDL_Init>(NativeLibrary.GetExport(sdl, "SDL_Init"))(
                    SDL_INIT_JOYSTICK | SDL_INIT_GAMECONTROLLER);
                SDL_JoystickAttachVirtual attach = Marshal.GetDelegateForFunctionPointer<SDL_JoystickAttachVirtual>(
                    NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual"));
                for (int pad = 0; pad < 4; pad++)
                    attach(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0);
                return;
            }
        }
    }
}
