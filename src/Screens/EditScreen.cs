/*
 * Declares an edit screen that adds nothing to the base Screen behaviour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Siphon_Spirit.Screens
{
    public class EditScreen : Screen
    {

    }
}
