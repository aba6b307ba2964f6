/*
 * Turns each background script line into a queued record. On each Update it releases every record
 * whose start time the level stopwatch has reached, loading its texture and scaling its fields to
 * the play window. Released objects move down at their own speed and are dropped once wholly below
 * the window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // A level's backdrop: the stars and planets of its background script, each appearing by the stopwatch
    // (ms;texture;x;y;drift;scale, see Resources/README.md) and drifting down until it leaves the window.
    class CelestialObjectsManager
    {
        private class CelestialObject
        {
            public Texture2D Sprite;
            public Vector2 Position;
            public float Drift;
            public float Scale;
        }

        private SpriteBatch spriteBatch;
        private MyStopwatch stopWatch;
        private ContentManager contentManager;
        private Queue<List<string>> objectScripts;
        private List<CelestialObject> objects;
        private int _width;
        private int _height;
        private float resScale;

        public CelestialObjectsManager(GameState newState, SpriteBatch newSpriteBatch, GraphicsDevice newGraphicsDevice, MyStopwatch newStopWatch,
            ContentManager newContentManager, List<string> newBackgroundScripts)
        {
            spriteBatch = newSpriteBatch;
            stopWatch = newStopWatch;
            contentManager = newContentManager;
            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;
            resScale = Resolution.GetResolutionRatio();
            objects = new List<CelestialObject>();
            objectScripts = new Queue<List<string>>();
            foreach (string line in newBackgroundScripts)
            {
                objectScripts.Enqueue(ScriptParser.AnalyzeParagraph(line, ';'));
            }
        }

        public void Update(GameTime gameTime)
        {
            // Only the head of the queue is tested, so lines must be in rising time order: a later
            // time early in the list holds back every line after it. A field that is not a number
            // makes float.Parse throw.
            while (objectScripts.Count > 0 && stopWatch.GetElapsedMilliseconds() >= Number(objectScripts.Peek()[0]))
            {
                List<string> fields = objectScripts.Dequeue();
                // x, y and drift are fractions of the play window: in a window 720 high, a drift
                // of 0.1 moves 72 pixels a second, about 1.2 pixels per 16 ms frame.
                objects.Add(new CelestialObject()
                {
                    Sprite = contentManager.Load<Texture2D>(fields[1]),
                    Position = new Vector2(Number(fields[2]) * _width, Number(fields[3]) * _height),
                    Drift = Number(fields[4]) * _height,
                    Scale = Number(fields[5]) * resScale
                });
            }
            // Walks backwards so that RemoveAt does not shift an unvisited object into the slot
            // just checked.
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                CelestialObject o = objects[i];
                o.Position.Y += o.Drift * gameTime.ElapsedGameTime.Milliseconds / 1000f;
                // An object is removed only once its top edge, the centre less half the scaled
                // height, is below the window's bottom.
                if (o.Position.Y - o.Sprite.Height * o.Scale / 2f > _height)
                {
                    objects.RemoveAt(i);
                }
            }
        }

        public void Draw()
        {
            foreach (CelestialObject o in objects)
            {
                spriteBatch.Draw(o.Sprite, o.Position, null, Color.White, 0, new Vector2(o.Sprite.Width / 2f, o.Sprite.Height / 2f), o.Scale, SpriteEffects.None, 0);
            }
        }

        private static float Number(string field)
        {
            // Invariant culture keeps "0.5" readable whatever the device's language settings.
            return float.Parse(field, CultureInfo.InvariantCulture);
        }
    }
}
