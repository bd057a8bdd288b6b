/*
 * Spawns a short-lived sparkle at a random one of the gameplay player's particle positions and
 * fades it over successive updates until finished is set for the owner to remove it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Siphon_Spirit.Screens;
using System.Windows;
namespace Siphon_Spirit
{
    public class SparkleParticle
    {
        private static int count = -1;
		private static int particleIndex = 0;

        private int Texture;
        private Vector2 Position;
        private float alpha;
        public bool finished = false;
        private float Size = 1f;

        public SparkleParticle()
        {
			particleIndex = GlobalData.rand.Next(Screens.GameplayScreen.player.Particles);
			Position = Screens.GameplayScreen.player.GetParticlePos(particleIndex);

            // The shared counter cycles 0, 1, 2 across all instances, the first being 0 since it
            // starts at -1, so consecutive sparkles rotate through three textures starting at
            // Sparkle1.
            count++;
            if (count > 2)
                count = 0;

            Texture = (int)TextureManager.ParticleTexture.Sparkle1 + count;

            alpha = 1f;
        }

        public void Update()
        {
            // Fades while unpaused, and also while paused if the level is lost or a cutscene is
            // running; at 0.059 per update alpha is 0.056 after 16 updates and below zero on the
            // 17th.
            if(!GlobalData.paused || GlobalData.levelLost || Screens.GameplayScreen.Instance.cutscene != null)
                alpha -= 0.059f;

            if (alpha <= 0f)
                finished = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.particles[Texture].texture, Position, TextureManager.particles[Texture].rectangle, Color.White * alpha, 0f, TextureManager.particles[Texture].origin, Size, SpriteEffects.None, 0f);
        }
    }
}
