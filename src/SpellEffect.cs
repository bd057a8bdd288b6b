/*
 * Plays a short full-screen spell overlay. A background and a sliding foreground fade out together
 * over 800 ms, while a white layer flashes briefly on top. Update advances it by elapsed game time
 * and sets remove once it is fully faded. Draw paints the background, then the foreground, then
 * the white flash.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Siphon_Spirit {
    public class SpellEffect {
        private const int finishTime = 800;
        private string background;
        private string foreground;
        private string white;
        private bool whiteIncreasing = true;

        private int timer;
        private int movement;
        private float alpha;
        private float whiteAlpha;
        private Vector2 forePos;

        public bool remove;

        public SpellEffect(string back, string fore, string white, bool moveLeft) {
            if (moveLeft) {
                movement = -1;
            }
            else {
                movement = 1;
            }

            this.background = back;
            this.foreground = fore;
            this.white = white;

            this.alpha = 1;
            this.timer = 0;
            this.forePos = new Vector2();
        }

        public void Update(GameTime gameTime) {
            timer += gameTime.ElapsedGameTime.Milliseconds;
            // Linear fade: at 400 ms alpha is 0.5, and at 800 ms it reaches 0 and remove is set.
            alpha = 1 - (timer / (float)(SpellEffect.finishTime));

            if (alpha <= 0) {
                this.remove = true;
            }

            // The flash steps once per Update call, not per millisecond. Five steps of 0.063 reach
            // about 0.315, after which it falls by the same step while above 0.
            if (whiteIncreasing) {
                whiteAlpha += 0.063f;

                if (whiteAlpha >= 0.314f) {
                    whiteIncreasing = false;
                }
            }
            else if (whiteAlpha > 0) {
                whiteAlpha -= 0.063f;
            }

            // The foreground slides in pixels per call, slowing from 1.5 to 1 after 250 ms and to
            // 0.5 after 450 ms. It moves leftward when moveLeft was set.
            if (timer < 250) {
                forePos.X += 1.5f * movement;
            }
            else if (timer < 450) {
                forePos.X += 1 * movement;
            }
            else {
                forePos.X += .5f * movement;
            }
        }

        public void Draw(SpriteBatch sb) {
            sb.Draw(TextureManager.Texture(background).texture, Vector2.Zero, Color.White * alpha);

            sb.Draw(TextureManager.Texture(foreground).texture, forePos, Color.White * alpha);

            if (whiteAlpha > 0) {
                sb.Draw(TextureManager.Texture(white).texture, Vector2.Zero, Color.White * whiteAlpha);
            }
        }
    }
}
