/*
 * A box of InputGroup rows with a title line above and a help line below. One constructor builds
 * text-entry rows from paired prompts and starting strings. The other builds option rows with
 * AllowInput off and switches to selection mode. Update moves the active row with Tab or
 * Shift+Tab, wrapping at both ends, then updates every row. GetAnswers returns every row's answer
 * in entry mode but only the active row's answer in selection mode.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit.TextInput
{
   public class InputControl
    {
        private Rectangle background;
        private List<InputGroup> input;
        private string backColor = "solidred";
        private string title = "";
        private bool selectionMode;

        public InputControl(string title, List<string> messages, List<string> inputStrings)
        {
            this.title = title;
            input = new List<InputGroup>();
            // Height is one row per entry plus two, for the title row and the help row; e.g. 3
            // messages give 5 rows, with entries at rows 1 to 3 and help at row 4.
            background = new Rectangle(50, 50, InputGroup.width, InputGroup.height * (messages.Count + 2));
            for (int i = 0; i < messages.Count; i++)
            {
                // input.Count equals i before the add, so row i sits i+1 rows below the top, under
                // the title. inputStrings needs at least as many entries as messages.
                input.Add(new InputGroup(messages[i], inputStrings[i], new Vector2(background.Left, background.Top + (input.Count + 1) * InputGroup.height)));
            }
            selectionMode = false;
            // The first row starts active, so at least one message is required.
            input[0].Activate();
        }

        public InputControl(string title, List<string> options)
        {
            this.title = title;
            input = new List<InputGroup>();
            background = new Rectangle(50, 50, InputGroup.width, InputGroup.height * (options.Count + 2));
            for (int i = 0; i < options.Count; i++)
            {
                input.Add(new InputGroup("", options[i],
                    new Vector2(background.Left, background.Top + (input.Count + 1) * InputGroup.height)));
                input[i].AllowInput = false;
            }
            selectionMode = true;
            input[0].Activate();
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(TextureManager.Texture(backColor).texture, background, Color.Ivory);
            sb.DrawString(Game1.font, title, new Vector2(background.X+125, background.Y), Color.Black, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);
            foreach (InputGroup g in input)
            {
                g.Draw(sb);
            }
            sb.DrawString(Game1.font, "Enter to submit, Escape to quit inputting", new Vector2(background.X + 5, background.Y + (input.Count + 1) * InputGroup.height), Color.Black, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
        }

        public List<string> GetAnswers()
        {
            List<string> answers = new List<string>();
            // In selection mode the chosen option is whichever row reports IsActive.
            if (selectionMode)
            {
                foreach (InputGroup i in input)
                {
                    if (i.IsActive())
                    {
                        answers.Add(i.GetAnswer());
                    }
                }
            }
            else
            {
                foreach (InputGroup i in input)
                {
                    answers.Add(i.GetAnswer());
                }
            }
                return answers;
        }

        public void Update()
        {
            if (Controls.KeyPressed(Keys.Tab))
            {
                // index stays -1 when no row is active; going forward, that activates the first
                // row.
                int index = -1;
                if (Controls.KeyDown(Keys.LeftShift) || Controls.KeyDown(Keys.RightShift))
                {
                    for (int i = 0; i < input.Count; i++)
                    {
                        if (input[i].IsActive())
                        {
                            index = i;
                            input[i].Inactivate();
                            break;
                        }
                    }
                    // Going back from the first row wraps to the last.
                    if (index == 0)
                    {
                        input[input.Count - 1].Activate();
                    }
                    else
                    {
                        input[index - 1].Activate();
                    }
                }
                else
                {
                    for (int i = 0; i < input.Count; i++)
                    {
                        if (input[i].IsActive())
                        {
                            index = i;
                            input[i].Inactivate();
                            break;
                        }
                    }
                    // Going forward from the last row wraps to the first.
                    if (index == input.Count - 1)
                    {
                        input[0].Activate();
                    }
                    else
                    {
                        input[index + 1].Activate();
                    }
                }
            }
            // All rows are updated every frame, active or not.
            foreach (InputGroup g in input)
            {
                g.Update();
            }
        }
    }
}
