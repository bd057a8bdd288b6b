/*
 * Draws one positioned sprite that can animate through numbered frames, rotate at a fixed rate,
 * follow named global oscillations and play a death flash. The constructor sets the base position
 * and scale. Update advances frame timing, oscillation offsets and angle each tick and then calls
 * the base update, and Draw picks the frame texture and renders it. BeginFlashDeath switches the
 * same frame counter into a ten-frame, non-repeating sequence in which Draw swaps in tinted copies
 * of the texture; once that sequence ends, Update sets remove.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit
{
    public class Displays : SharedData
    {

        public Vector2 pos,
                       basePos,
                       origin;

        public float   scale,
                       angle,
                       rotGainPerSecond;

        /// <summary>
        /// For looping animations currFrame counts from 1, and Draw pads it to two digits to form
        /// the texture key.
        /// </summary>
        int            imageTimer,
            currFrame = 1;
        public int     msper = 125, // may be adjusted later if necessary
                       frames;
        public bool    repeats = true,
                       flip;
        bool           flashingDeath;
        Texture2D      flashTexture;  // the last death-flash copy drawn
        public bool FlashingDeath
        {
            get { return flashingDeath; }
        }
        public Vector2 originalPosition;
        
        public Displays( string textName, Vector2 position, float scale, bool flip, int rmvStage, int frameCount, int msPerFrame )
        {
            imageKey = textName;

            // Animated sprites take their size from their first numbered frame, the key plus "01",
            // rather than from the bare key.
            if ( frameCount > 0 )
            {
                origin = new Vector2( TextureManager.Texture( imageKey + "01" ).texture.Width,
                                      TextureManager.Texture( imageKey + "01" ).texture.Height ) / 2;
            }
            else
            {
                origin = new Vector2( TextureManager.Texture( imageKey ).texture.Width,
                                      TextureManager.Texture( imageKey ).texture.Height ) / 2;
            }
            originalPosition = position;

            pos   = position;
            this.scale = scale;
            // Example: a 64x32 texture at scale 2 gives origin (64, 32), so a position of (100,
            // 100) becomes pos (164, 132), the centre of the scaled image. The passed position is
            // therefore its top-left corner.
            origin *= scale;  //multiply by the scale factor
            pos += origin;
            // basePos keeps this centre so that Update can rebuild pos from it on every tick.
            basePos = pos;
            this.flip = flip;
            revealStageRemove = rmvStage;
            alpha = 1.0f;
            frames = frameCount;
            msper = msPerFrame;
        }

        public void SetAngle( float angle )
        {
            this.angle = angle;                              
        }

        public void SetRotSpeed( float gainPerSecond )
        {
            rotGainPerSecond = gainPerSecond;
        }

        public void SetImage( string name )
        {
            imageKey = name;
        }

        /// <summary>
        /// Starting at frame 0 with 10 frames at 33 ms, the flash takes 11 steps, about 363 ms,
        /// before currFrame passes 10. With repeats off, Update then sets remove. A paused game
        /// holds the flash where it is.
        /// </summary>
        public void BeginFlashDeath()
        {
            flashingDeath = true;
            frames = 10;
            currFrame = 0;
            msper = 33;
            repeats = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Resetting to basePos first keeps oscillation offsets from piling up across ticks, so
            // each tick adds only the current offsets.
            pos = basePos;

            if ( frames > 1 && !GlobalData.paused )
            {
                imageTimer += gameTime.ElapsedGameTime.Milliseconds;
                // Subtracting msper keeps the leftover time: with msper 125 and 140 ms elapsed,
                // the frame advances and 15 ms carry over. At most one frame advances per tick,
                // however long the tick.
                if ( imageTimer >= msper )
                {
                    imageTimer -= msper;
                    currFrame++;

                    if (currFrame > frames)
                    {
                        // repeats allows for the loop to be disabled in case we want it to only run once and re-start from the top
                        if (repeats)
                        {
                            currFrame = 1;
                        }
                        else
                        {
                            remove = true;
                        }
                    }
                }
            }

            foreach ( string oscName in oscNames )
            {
                if ( GlobalData.oscillations.ContainsKey( oscName ) )
                {
                    pos += GlobalData.oscillations[ oscName ].offset;
                    // Every oscillation this sprite reads is marked as in use on each tick.
                    GlobalData.oscillations[ oscName ].beingUsed = true;
                }
            }

            // At 90 degrees per second and a 16 ms tick, angle grows by 1.44. Draw converts
            // degrees to radians.
            angle += gameTime.ElapsedGameTime.Milliseconds * rotGainPerSecond / 1000f;  //(*) gainPerSecond / (1000 milliseconds / second) -> degrees gained this frame

            base.Update( gameTime );
        }

        public void Draw( SpriteBatch sb )
        {
            string texName = imageKey;

            // During the death flash the bare imageKey is used whatever currFrame is, so the tint
            // is applied to the unnumbered texture.
            if ( frames > 1 && !flashingDeath )
            {
                if (currFrame < 10)
                {
                    // Frame 3 gives key + "03"; frame 12 gives key + "12".
                    texName = imageKey + "0" + currFrame;
                }
                else
                {
                    texName = imageKey + currFrame;
                }
            }

            Texture2D tempTex = TextureManager.Texture(texName).texture;

            if ( flashingDeath )
            {
                if ( flashTexture != null )
                    flashTexture.Dispose();  // the last frame's copy, drawn by now
                int arraySize = tempTex.Width * tempTex.Height;
                Color[] texData = new Color[ arraySize ];
                // Only frames 2, 4, 5, 8 and 9 draw a tinted copy; the other frames draw the
                // untinted texture.
                switch ( currFrame )
                {
                    case 2 :
                        // A new texture receives the tint through SetData, and the TextureManager
                        // texture is only read through GetData, so it stays unchanged.
                        tempTex = flashTexture = new Texture2D( Game1.Instance.GraphicsDevice, tempTex.Width, tempTex.Height );
                        TextureManager.Texture( texName ).texture.GetData( texData );
                        for ( int i = 0; i < arraySize; i++ )
                        {
                            // Fully transparent pixels are skipped. Every other pixel gets a fixed
                            // colour scaled by its own alpha: alpha 128 gives R = 251 * 128 / 255
                            // = 125.99, which truncates to 125.
                            if ( texData[ i ].A != 0 )
                            {
                                texData[ i ].B = (byte)( 102 * ( (float)texData[ i ].A/255 ) );  //if the alpha value is 100%, then full B is being applied, but smaller alpha values apply smaller B values
                                texData[ i ].G = (byte)( 0 *  ( (float)texData[ i ].A/255 ) );
                                texData[ i ].R = (byte)( 251 * ( (float)texData[ i ].A/255 ) );
                            }
                        }
                        tempTex.SetData( texData );
                        break;
                    case 4 :
                        tempTex = flashTexture = new Texture2D( Game1.Instance.GraphicsDevice, tempTex.Width, tempTex.Height );
                        TextureManager.Texture( texName ).texture.GetData( texData );
                        for ( int i = 0; i < arraySize; i++ )
                        {
                            if ( texData[ i ].A != 0 )
                            {
                                texData[ i ].B = (byte)( 69 * ( (float)texData[ i ].A/255 ) );
                                texData[ i ].G = (byte)( 61 * ( (float)texData[ i ].A/255 ) );
                                texData[ i ].R = (byte)( 33 * ( (float)texData[ i ].A/255 ) );
                            }
                        }
                        tempTex.SetData( texData );
                        break;
                    case 5 :
                        tempTex = flashTexture = new Texture2D( Game1.Instance.GraphicsDevice, tempTex.Width, tempTex.Height );
                        TextureManager.Texture( texName ).texture.GetData( texData );
                        for ( int i = 0; i < arraySize; i++ )
                        {
                            if ( texData[ i ].A != 0 )
                            {
                                texData[ i ].B = (byte)( 60 * ( (float)texData[ i ].A/255 ) );
                                texData[ i ].G = (byte)( 44 * ( (float)texData[ i ].A/255 ) );
                                texData[ i ].R = (byte)( 19 * ( (float)texData[ i ].A/255 ) );
                            }
                        }
                        tempTex.SetData( texData );
                        break;
                    case 8 :
                    case 9 :
                        tempTex = flashTexture = new Texture2D( Game1.Instance.GraphicsDevice, tempTex.Width, tempTex.Height );
                        TextureManager.Texture( texName ).texture.GetData( texData );
                        for ( int i = 0; i < arraySize; i++ )
                        {
                            if ( texData[ i ].A != 0 )
                            {
                                // Scaling 255 by alpha turns every visible pixel white at its own
                                // opacity.
                                texData[ i ].B = (byte)( 255 * ( (float)texData[ i ].A/255 ) );
                                texData[ i ].G = (byte)( 255 * ( (float)texData[ i ].A/255 ) );
                                texData[ i ].R = (byte)( 255 * ( (float)texData[ i ].A/255 ) );
                            }
                        }
                        tempTex.SetData( texData );
                        break;
                    default:
                        break;
                }
            }

            SpriteEffects spriteEffect = SpriteEffects.None;

            if ( flip )
            {
                spriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.None;
            }

            // The rectangle and origin are looked up by key even when tempTex is a tinted copy,
            // which has the same size. The origin field set in the constructor is not passed here.
            // Multiplying by alpha fades the whole sprite.
            sb.Draw( tempTex,
                         pos,
                         TextureManager.Texture( texName ).rectangle,
                         Color.White * alpha,
                         MathHelper.ToRadians( angle ),
                         TextureManager.Texture( texName ).origin,
                         scale,
                         spriteEffect,
                         0 );

        }
    }
}
