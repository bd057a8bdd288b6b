/*
 * Moves a particle that takes over a RotateParticle's look toward a target point, which the caller
 * passes each frame, while its tint fades to a target colour. The constructor stores the
 * per-channel colour gap once. Update moves, recolours and spins the particle. WithinRange lets
 * the caller test for arrival, and Draw renders the current state. SetColorAsTarget ends the fade,
 * either when called from outside or once every channel arrives.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
	public class TravelParticle
	{
		//Appearance
		const float msForColorChange = 200f;
		public int Texture { get; set;}
		public Vector2 Position { get; set;}
		public float Angle { get; set;}
		public float AngularVelocity { get; set;}
		public float Size { get; set;}
		Color color;
		Color targetColor;
		
		//Movement
		public int Target {get;set;}
		/// <summary>
		/// Cleared by SetColorAsTarget; after that, Update skips the fade.
		/// </summary>
		bool changingColor = true;
        /// <summary>
        /// Distance moved per Update; it grows by 0.3 on each moving update, so the particle speeds
        /// up.
        /// </summary>
        public float speed = 5f;
		Vector3 colorDiff = new Vector3();
		/// <summary>
		/// Colour is kept as floats so small per-frame steps are not lost to byte truncation.
		/// </summary>
		Vector3 changingColorValues;

		
		public TravelParticle (RotateParticle rp, int target, Color targetColor)
		{
			Texture = rp.Texture;
			Position = rp.GetPosition();
			Angle = rp.Angle;
			AngularVelocity = rp.AngularVelocity;
			color = rp.Color;
			Size = rp.Size;
			Target = target;
			this.targetColor = targetColor;
			
			// The signed gap tells Update which side each channel must stop on; alpha is not
			// faded.
			colorDiff.X = targetColor.R - color.R;
			colorDiff.Y = targetColor.G - color.G;
			colorDiff.Z = targetColor.B - color.B;
			changingColorValues = new Vector3(color.R, color.G, color.B);
		}
		
		public void Update(Vector2 targetPos, GameTime gameTime)
		{
			// Motion and fading stop while paused, unless the level is lost or a cutscene is
			// playing.
			if(!GlobalData.paused || GlobalData.levelLost || Screens.GameplayScreen.Instance.cutscene != null)
			{
				Vector2 change = targetPos-Position;
				// If the particle already sits on the target, normalizing the zero vector gives
				// NaN, which the next check snaps to the target.
				change.Normalize();
				Position += change * speed;
				if(float.IsNaN(Position.X) || float.IsNaN(Position.Y))
                    Position = targetPos;
				if(speed > Vector2.Distance(targetPos, Position))
					Position = targetPos;
				speed += 0.3f;
				
				//Color fades slowly to targetted color
				if(changingColor)
				{
					// Example: red going from 100 to 200 has a gap of 100, so a 16 ms frame adds
					// 100*16/200 = 8.
					changingColorValues.X += colorDiff.X * gameTime.ElapsedGameTime.Milliseconds/msForColorChange;
					changingColorValues.Y += colorDiff.Y * gameTime.ElapsedGameTime.Milliseconds/msForColorChange;
					changingColorValues.Z += colorDiff.Z * gameTime.ElapsedGameTime.Milliseconds/msForColorChange;
					// Stays true only if every channel has reached or passed its target; a zero
					// gap counts as reached.
					bool goneThroughAllColors = true;
					//Red
					if(colorDiff.X < 0)//Decreases
					{
						if(changingColorValues.X <= targetColor.R)
							changingColorValues.X = targetColor.R;
						else
							goneThroughAllColors = false;
					}
					else if(colorDiff.X > 0)//increases
					{
						if(changingColorValues.X >= targetColor.R)
							changingColorValues.X = targetColor.R;
						else
							goneThroughAllColors = false;
					}
					else
						changingColorValues.X = targetColor.R;
					
					//Green
					if(colorDiff.Y < 0)//Decreases
					{
						if(changingColorValues.Y <= targetColor.G)
							changingColorValues.Y = targetColor.G;
						else
							goneThroughAllColors = false;
					}
					else if(colorDiff.Y > 0)//increases
					{
						if(changingColorValues.Y >= targetColor.G)
							changingColorValues.Y = targetColor.G;
						else
							goneThroughAllColors = false;
					}
					else
						changingColorValues.Y = targetColor.G;
					
					//Blue
					if(colorDiff.Z < 0)//Decreases
					{
						if(changingColorValues.Z <= targetColor.B)
							changingColorValues.Z = targetColor.B;
						else
							goneThroughAllColors = false;
					}
					else if(colorDiff.Z > 0)//increases
					{
						if(changingColorValues.Z >= targetColor.B)
							changingColorValues.Z = targetColor.B;
						else
							goneThroughAllColors = false;
					}
					else
						changingColorValues.Z = targetColor.B;
					
					color.R = (byte)changingColorValues.X;
					color.G = (byte)changingColorValues.Y;
					color.B = (byte)changingColorValues.Z;
					
					if(goneThroughAllColors)
					{
						SetColorAsTarget();
					}					
				}
			}
			
			// The spin continues even while motion is paused.
			Angle += AngularVelocity;
		}
		
		public bool WithinRange(Vector2 targetPos)
		{
			return Vector2.Distance(Position,targetPos) < 5;
		}
		
		public void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(TextureManager.particles[Texture].texture,
				             Position,
				             TextureManager.particles[Texture].rectangle,
				             color,
				             Angle,
				             TextureManager.particles[Texture].origin,
				             Size,
				             SpriteEffects.None,
				             0);    
		}
		
		public void SetColorAsTarget()
		{
			color = targetColor;
			changingColor = false;
		}
	}
}
