// Stand-in for System.Windows.Forms.MessageBox, which .NET on Linux lacks.
// Only MessageBox.Show(string) is called (the crash notice in Program.cs); it shows the text
// in a native message box through SDL2, which MonoGame already loads.
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public static class MessageBox
    {
        private const uint SDL_MESSAGEBOX_ERROR = 0x10;

        [DllImport("libSDL2-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SDL_ShowSimpleMessageBox(uint flags, string title, string message, IntPtr window);

        public static void Show(string text)
        {
            SDL_ShowSimpleMessageBox(SDL_MESSAGEBOX_ERROR, "Siphon Spirit", text, IntPtr.Zero);
        }
    }
}
