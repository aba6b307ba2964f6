using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

//Recall that this class does exactly one thing: Determine when, for the dialogue box, to "spawn" it. So the box will appear onscreen at a certain predetermined point.
//Tapping the box will progress, i.e. the box will dissapear and a new one corresponding to the next point will appear. This logic is in TextBox.
namespace DarkStarsAnd
{
    /// <summary>
    /// Holds the script as parallel queues and, when the stopwatch passes each spawn time, turns
    /// the due entries into TextBoxes and pushes a DialogueState.
    /// </summary>
    class StoryManager
    {
        //Resolution independence variables.
        float resScale;
        float _width;
        float _height;

        //Level Log Stuff, Story, etc
        GameState state;
        FieldManager fieldManager;
        CelestialObjectsManager spaceManager;
        GraphicsDevice graphicsDevice;
        ContentManager contentManager;
        GameStateManager stateManager;
        MyStopwatch stopWatch;
        Game1 game1;

        //Assets
        bool story;

        List<string> storyScripts;
        //These are the queues necessary to spawn a text box. 
        Queue<int> spawnTimes;
        Queue<string> charScripts;
        Queue<string> dialogueScripts;
        Queue<string> leftRightScripts;
        Queue<bool> toggleScripts;

        //TextBox stuff
        SpriteFont dialogueFont;
        Texture2D textBoxSprite;
        bool left;
        Vector2 boxPos;
        Vector2 charPos;
        Texture2D charSprite;
        Vector2 screenDim;
        
        //Texture2Ds for all the characters.
        Texture2D brainSprite;
        Texture2D presenceSprite;
        Texture2D blankSprite;
        Texture2D yulenaSprite;
        Texture2D doctorSprite;
        Texture2D waetSprite;
        Texture2D admiralSprite;
        Texture2D convWaetSprite;
        Texture2D mirrorSprite;

        /// <summary>
        /// This same queue object is handed to every DialogueState pushed in Update, so DoneTexting
        /// reflects whatever is left in it there.
        /// </summary>
        Queue<TextBox> boxes;

        public int CountSpawnTimes => spawnTimes?.Count ?? 0;

        //This public bool keeps track of whether or not the dialogue state is ready to be removed from the stack. 
        public bool DoneTexting => boxes.Count > 0 ? false : true;
        
        //Updates internal resolution variables. Fills the queues with strings, so the box IN the queue will be ready to appear when
        //the stopwatch hits the milsecond corresponding to the box's place in the queue.
        public StoryManager(GameState newState, Game1 newGame1, FieldManager newFieldManager, CelestialObjectsManager newSpaceManager, GraphicsDevice newGraphicsDevice, ContentManager newContentManager, GameStateManager newStateManager, MyStopwatch newStopWatch, List<string> newStoryScripts, bool newStory)
        {
            //Internal asset updating.  Determines whether they're the ones used in tutorial or story. Tutorial is a one time deal, and should only ever use one of the strings.
            state = newState;
            graphicsDevice = newGraphicsDevice;
            contentManager = newContentManager;
            stateManager = newStateManager;
            stopWatch = newStopWatch;
            storyScripts = newStoryScripts;
            game1 = newGame1;
            fieldManager = newFieldManager;
            spaceManager = newSpaceManager;
            story = newStory;

            //Resolution shite.
            resScale = Resolution.GetResolutionRatio();
            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;

            //Instantiates all the queues.
            spawnTimes = new Queue<int>();
            charScripts = new Queue<string>();
            dialogueScripts = new Queue<string>();
            leftRightScripts = new Queue<string>();
            toggleScripts = new Queue<bool>();

            dialogueFont = contentManager.Load<SpriteFont>("SpriteFonts/TestFont");
            // Runs before the character textures are loaded. It only fills queues, but it needs
            // story and stopWatch assigned above.
            CreateSpawnQueue(storyScripts);
            boxes = new Queue<TextBox>();


            //The rest is pretty self explanatory.
            textBoxSprite = contentManager.Load<Texture2D>("Characters/textbox_sprite");

            // The box's top-left corner sits about 4.17% in from the left and 63% down. For
            // example, 800x480 gives (33.4, 302.4).
            boxPos = new Vector2((_width * 0.0417f), (_height * 0.63f));

            brainSprite = contentManager.Load<Texture2D>("Characters/brain_char3_sprite");
            presenceSprite = contentManager.Load<Texture2D>("Characters/presence_sprite");
            blankSprite = contentManager.Load<Texture2D>("Characters/transparent_square_sprite");
            yulenaSprite = contentManager.Load<Texture2D>("Characters/yulena_char_sprite");
            doctorSprite = contentManager.Load<Texture2D>("Characters/theologan_pissbaby_sprite");
            mirrorSprite = contentManager.Load<Texture2D>("Characters/blue_mirror_char2_sprite");
            admiralSprite = contentManager.Load<Texture2D>("Characters/general_char_sprite");
            waetSprite = contentManager.Load<Texture2D>("Characters/waet_character4_sprite");
            convWaetSprite = contentManager.Load<Texture2D>("Characters/converted_waet_character_sprite");
      
            // Peek on an empty queue throws, so the first character sprite is only looked up when
            // the script produced at least one entry.
            if(charScripts.Count > 0)
            {
                charSprite = GetSprite(charScripts.Peek());
            }
        }

        //A private function to update the Texture2D for a given character sprite.
        Texture2D GetSprite(string name)
        {
            // The name must match the script field exactly. A null name also lands on the default.
            switch(name)
            {
                case "brain":
                    return brainSprite;
                case "presence":
                    return presenceSprite;
                case "none":
                    return blankSprite;
                case "yulena":
                    return yulenaSprite;
                case "doctor":
                    return doctorSprite;
                case "mirror":
                    return mirrorSprite;
                case "waet":
                    return waetSprite;
                case "admiral":
                    return admiralSprite;
                case "conv_waet":
                    return convWaetSprite;
                default:
                    return brainSprite;
            }

        }
        
        /*This function is an absolute confusing mess. But here's how it works.
         * We specify a value that dictates how many entries per item in a storyblob.
         * if we have 4 elements per storyblob, then we need to induct only each 4rth element into its corresponding queue, at regular intervals. 
         * in our aforementioned case, we'd want to calculate the queue values as iterating by 4, and add them to the correct queue if need be.
         * Bear wittness:
         * 
         * "0", "brain", "prologue_start", "left",      "4000", "presence", "DARK_STARS_placeholder_intro", "right"
         * SpawnTime 0: For a box with picture of brain on lower left side, with given dialogue string. Time in milliseconds since game start when the box creation happens.
         * SpawnTime 1: This is where we say what box to create. It must correspond to one of the textures loaded in in the GetSprite function. 
         * SpawnTime 2: this is where we specify the dialogue string itself.
         * SpawnTime 3: This string describes whether the box appears on the left ("left") or on the right (anything else). 
         * Thus, SpawnTime 0 will spawn a box with the stuff specified in SpawnTime 1,2,3
         * =======================================
         * SpawnTime 4: Explanation same as above. This is an important index in this function, this is what tells the function the offset required for iteration.
         */ 
         void CreateSpawnQueue(List<string> newStrings)
        {
            // Story scripts are flat groups of four: time, character, dialogue, side.
            if(story)
            {

                // This is the same list object as the argument, not a copy.
                var tempStrings = newStrings;
                
                int removeCounter = 0;
                //4 here is the number of elements per storyblob of whatever script we send to it. Here, it's 4.
                if(tempStrings.Count >= 4)
                {
                    //Throwing away the spawn times that have already passed
                    //when the constructor is called just after a level transition.

                    for (int i = 0; i < tempStrings.Count(); i += 4)
                    {
                        // Convert.ToInt32 throws on text that is not a whole number.
                        spawnTimes.Enqueue(Convert.ToInt32(tempStrings[i]));

                        // This relies on times being in ascending order. Each pass checks only the
                        // head, the earliest time still queued, and drops at most one. For
                        // example, times 0, 4000, 8000 at 5000 ms elapsed drop the first two and
                        // keep 8000.
                        if (spawnTimes.Peek() < stopWatch.GetElapsedMilliseconds())
                        {
                            spawnTimes.Dequeue();
                            removeCounter += 1;
                        }
                    }
                    // The list length must be a multiple of four, or the last group leaves the
                    // queues with different lengths.
                    for (int i = 1; i < tempStrings.Count(); i += 4)
                    {
                        charScripts.Enqueue(tempStrings[i]);
                    }
                    for (int i = 2; i < tempStrings.Count(); i += 4)
                    {
                        dialogueScripts.Enqueue(tempStrings[i]);
                    }
                    for (int i = 3; i < tempStrings.Count(); i += 4)
                    {
                        leftRightScripts.Enqueue(tempStrings[i]);
                    }
                    // Drops the same number of leading entries that were dropped from spawnTimes
                    // so all four queues stay aligned.
                    for (int i = 0; i < removeCounter; i++)
                    {
                        charScripts.Dequeue();
                        dialogueScripts.Dequeue();
                        leftRightScripts.Dequeue();
                    }
                }
            }
            // This block is only reached for the tutorial, and it reads newStrings[1], so that
            // list needs at least two entries.
            if(!story && newStrings[1] == "none")
            {
                spawnTimes.Enqueue(1000);
                charScripts.Enqueue("none");
                dialogueScripts.Enqueue("Tip: Your ship moves relative to your finger. Drag anywhere on the screen to move it.");
                leftRightScripts.Enqueue("left");
                
                // Times are stopwatch readings, not gaps. The three 20000 tips become due together
                // and are queued in the same Update.
                spawnTimes.Enqueue(20000);
                charScripts.Enqueue("none");
                dialogueScripts.Enqueue("Tip: When your shield appears, you have enough energy to summon The Maw with a double tap.");
                leftRightScripts.Enqueue("left");
                
                spawnTimes.Enqueue(20000);
                charScripts.Enqueue("none");
                dialogueScripts.Enqueue("Tip: It will keep you safe from enemy fire, and will extract souls from any vessel passing over it.");
                leftRightScripts.Enqueue("left");

                spawnTimes.Enqueue(20000);
                charScripts.Enqueue("none");
                dialogueScripts.Enqueue("Tip: Feed it souls to boost your offensive capabilities.");
                leftRightScripts.Enqueue("left");

                spawnTimes.Enqueue(50000);
                charScripts.Enqueue("none");
                dialogueScripts.Enqueue("Tip: Collecting haloes and avoiding damage will increase your score.");
                leftRightScripts.Enqueue("left");
            }

        }

        //A simple way of pushing any pertinent queue info into the DialogueState, spawning the TextBox.
        public void Update(GameTime gameTime)
        {
            if (spawnTimes.Count > 0)
            {
                // The comparison is strict, so a spawn time of 0 fires only once the stopwatch has
                // passed 0.
                if (stopWatch.GetElapsedMilliseconds() > spawnTimes.Peek())
                {
                    // Drains every entry that is due, so boxes whose times passed between frames
                    // arrive together.
                    while(spawnTimes.Count > 0 && stopWatch.GetElapsedMilliseconds() > spawnTimes.Peek())
                    {
                        //GetSprite is case sensitive; unknown names fall back to the brain sprite.
                        //TextBox turns the left/right string into a bool.
                        spawnTimes.Dequeue();
                        boxes.Enqueue(new TextBox(textBoxSprite, GetSprite(charScripts.Dequeue()), boxPos, dialogueFont, dialogueScripts.Dequeue(), leftRightScripts.Dequeue()));

                    }
                    // One DialogueState is pushed per batch of due boxes, not per box.
                    stateManager.PushGameState(new DialogueState(game1, boxes, fieldManager, spaceManager));


                }
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
        }
     }
}
