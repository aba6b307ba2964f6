/*
 * Builds the level-select menu: it reads four encrypted lines from a saved file in isolated
 * storage, decrypts them into per-level lock flags, soul scores, maw scores and a brains count,
 * and loads preview sprites and gameplay, background and story scripts for twelve levels. Update
 * reads the input translator each frame and scrolls a horizontal strip of level buttons when an
 * arrow is tapped or held. It stops the strip once the highlighted button's X enters a narrow
 * centre window, and starts a fade when the highlighted, unlocked button is tapped. When the black
 * overlay reaches full opacity it loads that level's song and pushes a PlayState built from the
 * level's scripts, handing itself along. levelButtonsIndex is the shared state that ties
 * scrolling, highlighting, the drawn name, description and scores together.
 */
using System;

#region Using Statements
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO.IsolatedStorage;
#endregion

namespace DarkStarsAnd
{
    /// <summary>
    /// Game state for the level-select screen; the constructor does all loading, so every list
    /// below is filled before the first Update or Draw.
    /// </summary>
    class NewLevelSelectState : GameState
    {
        #region Fields
        /// <summary>
        /// Touch location of the first input snapshot, scaled by GameStateManager.GetTouchScale; it
        /// keeps its previous value on frames with no snapshots, so hit tests then use the last
        /// known position.
        /// </summary>
        Vector2 newCoords;

        private Texture2D cursorSprite;

        //Script parser variables
        private List<List<string>> gameplayScripts;
        /// <summary>
        /// Like gameplayScripts, one parsed script per level at index level number minus one.
        /// </summary>
        private List<List<string>> backgroundScripts;
        private List<List<string>> storyScripts;
        private Song levelSong; //for storing the song being played in the level
        private List<string> gameplayFiles;
        private List<string> backgroundFiles;
        private List<string> storyFiles;
        /// <summary>
        /// Set to zero in the constructor and not changed here; it is passed to PlayState as-is.
        /// </summary>
        private int timeOffset;
        
        //text variables
        private string levelSelectText;
        private float levelSelectTextScale;

        //background sprites -- one for circular menu, one for main menu
        private Texture2D backgroundSprite;
        private Texture2D background2Sprite;
        private Vector2 levelSelectTextPosition;
        private Vector2 levelSelectTextOrigin;
        private Vector2 backgroundPosition;
        private Vector2 backgroundOrigin;
        private Vector2 background2Origin;
        private float backgroundScale;
        private float backgroundRadians;
        /// <summary>
        /// Multiplies the colour of both background layers in Draw; it is set to 1 and not changed
        /// in this class.
        /// </summary>
        private float backgroundOpacity;

        //torches on the menu
        private Texture2D candleFlameSheet;
        private Animation candle1Flicker;
        private Animation candle2Flicker;

        //levels
        List<string> levelNames;
        /// <summary>
        /// String forms of levelScoresList, built once in the constructor; Draw reads the entry at
        /// levelButtonsIndex.
        /// </summary>
        List<string> levelScores;
        List<string> mawScores;
        Vector2 levelNamePosition;
        Vector2 levelNameOrigin;
        Vector2 levelScorePosition;
        Vector2 levelScoreOrigin;
        Vector2 levelDescriptionPosition;
        Vector2 levelDescriptionOrigin;
        float levelNameScale;
        float levelScoreScale;
        float levelDescriptionScale;

        /// <summary>
        /// Saved soul score per level, indexed by the 0-based levelButtonsIndex.
        /// </summary>
        List<int> levelScoresList;
        string levelScore;

        List<int> mawScoresList;
        string mawScore;
        /// <summary>
        /// Sum of every integer on the fourth decrypted save line.
        /// </summary>
        int brainsKilled;
        Vector2 brainsTextPosition;
        float brainsKilledScale;
        string brainsKilledText;
        
        /// <summary>
        /// Embedded resource name read through ScriptParser.ReadFile; entry i is drawn as the
        /// description of button i.
        /// </summary>
        string descriptionsFile; //filepath
        List<string> levelDescriptions;
                
        /// <summary>
        /// True means unlocked; each button is built with the negation, and its Locked flag gates
        /// both selection and the drawn description.
        /// </summary>
        List<bool> levelLocksBoolList;

        //button variables
        private List<LevelSelectButton> levelButtons;
        private int buttonsIndex;
        /// <summary>
        /// 1-based LevelIndex of the tapped button; the song switch uses it directly and the script
        /// lists use it minus one.
        /// </summary>
        private int indexFromButton;
        /// <summary>
        /// 0-based index of the highlighted button, kept in 0 to 11 by the arrow guards in Update.
        /// </summary>
        private int levelButtonsIndex;
        /// <summary>
        /// Signed horizontal speed in pixels per second; negative moves the strip left, positive
        /// moves it right.
        /// </summary>
        private float buttonScrollSpeed;
        /// <summary>
        /// Plus or minus 1.25 screen widths per second, so at 800 pixels wide the strip moves 1000
        /// pixels per second.
        /// </summary>
        private float buttonScrollMaxSpeed;
        private float buttonScrollMinSpeed;
        /// <summary>
        /// While true, arrow taps, level taps and pressed-state updates are ignored until the
        /// highlighted button reaches the stop window.
        /// </summary>
        private bool buttonsAreScrolling;
        /// <summary>
        /// X is the left and Y the right bound of an X range, not a point: 0.48 to 0.52 of the
        /// width, so 384 to 416 at 800 pixels wide.
        /// </summary>
        private Vector2 buttonStopWindow;
        private Vector2 buttonCenter;
        private Texture2D levelLeftArrowSprite;
        private Texture2D levelRightArrowSprite;
        private Button leftArrowButton;
        private Button rightArrowButton;

        /// <summary>
        /// Twelve preview textures in level order, handed to the buttons in the constructor.
        /// </summary>
        private List<Texture2D> levelPreviewsList;
        
        private string backButtonText;
        private Vector2 backButtonPosition;
        private Button backButton;

        private Texture2D tinyBrainSprite;
        Vector2 tinyBrainOrigin;

        //New Level sounds and music
        private Song menuSong;

        Uri uri;
        Song song;
        
        //Fade In / Out variables
        private bool isFading;
        /// <summary>
        /// Stretched over the play window in Draw with Color.Black times blackOpacity.
        /// </summary>
        private Texture2D blackScreen;
        /// <summary>
        /// Opacity gained per elapsed millisecond; at 0.00045 the overlay reaches 1 after about
        /// 2222 ms.
        /// </summary>
        private float fadeSpeed;
        private float blackOpacity;

        #endregion

        //Constructor
        public NewLevelSelectState(Game1 game1, List<bool> newModList) : base(game1)
        {
            // Stored in the base field and forwarded unchanged to PlayState.
            modList = newModList;
           
            //Retrieve the levels that are unlocked, and the high scores from the saved file -- and then decrypt it
            List<string> encryptedList = new List<string>();
            // Key used by Encryption.Decrypt for all four saved lines.
            string myKey = "SAVE_FILE_KEY_PLACEHOLDER"; //key for encrypting and decrypting saved game files
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // When the save exists, its first four lines are read in order: lock flags, soul
            // scores, maw scores, brains.
            if (store.FileExists("dsSave.sav"))
            {
                var stream = new IsolatedStorageFileStream("dsSave.sav", System.IO.FileMode.Open, store);
                using (var reader = new System.IO.StreamReader(stream))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        encryptedList.Add(reader.ReadLine());
                    }
                }
                stream.Close();
            }
            // Disposing the store after the stream is closed keeps the file from being held open
            // into the next screen.
            store.Dispose();

            //put in a list of levels still locked or unlocked
            List<string> decryptedList = new List<string>();
            // Only the first three lines are decrypted here; the fourth is decrypted later for the
            // brains count.
            decryptedList.Add(Encryption.Decrypt(encryptedList[0], myKey));  //0th is game levels locks
            decryptedList.Add(Encryption.Decrypt(encryptedList[1], myKey));  //1st entry is the score of each level
            decryptedList.Add(Encryption.Decrypt(encryptedList[2], myKey));  //2nd entry is the maw score of each level.

            //turn these into a list of ints
            List<int> levelLocksList = new List<int>();
            // The button loop indexes this list's boolean form from 0 to 11, so the saved lock
            // line must yield at least twelve 0 or 1 values.
            levelLocksList = ScriptParser.ParseToIntList(decryptedList[0]);
            levelScoresList = new List<int>();
            levelScoresList = ScriptParser.ParseToIntList(decryptedList[1]);
            levelScores = new List<string>();
            mawScoresList = ScriptParser.ParseToIntList(decryptedList[2]);
            mawScores = new List<string>(); 

            //put in a list of bools that reflects the scores -- if locked or not.
            levelLocksBoolList = new List<bool>();
            int s;
            // Values 0 and 1 each add one flag; any other value adds nothing, which shifts every
            // later flag one index earlier.
            for (int i = 0; i < levelLocksList.Count; i++)
            {
                s = levelLocksList[i];
                switch (s)
                {
                    case 0: //locked
                        levelLocksBoolList.Add(false);
                        break;
               
                    case 1: //unlocked
                        levelLocksBoolList.Add(true);
                        break;
                }

            }

            //create a list of the strings from the levelScoresList
            for (int i = 0; i < levelScoresList.Count; i++)
            {
                // The loop runs to levelScoresList.Count and also indexes mawScoresList, so the
                // maw line must hold at least as many values as the score line.
                s = levelScoresList[i];
                levelScores.Add(s.ToString());  //puts in soul score for each level
                s = mawScoresList[i];
                mawScores.Add(s.ToString());  //puts in Blood Maw Tax score for each level
            }

            tinyBrainSprite = contentManager.Load<Texture2D>("Planets/tiny_brain_sprite");
            // Centre origin, so the sprite is drawn centred on the point given in Draw.
            tinyBrainOrigin = new Vector2(tinyBrainSprite.Width * 0.5f, tinyBrainSprite.Height * 0.5f);

            //button variables
            cursorSprite = contentManager.Load<Texture2D>("Buttons/cursor_sprite");
            // Filled with one button per level in the script loop below.
            levelButtons = new List<LevelSelectButton>(); //initializing list of level buttons
            buttonsIndex = 0;
            levelButtonsIndex = 0;

            //scroll arrow buttons
            levelLeftArrowSprite = contentManager.Load<Texture2D>("Buttons/level_arrow_sprite");
            levelRightArrowSprite = contentManager.Load<Texture2D>("Buttons/level_right_arrow_sprite");
            // The arrows sit at 14% and 86% of the width, on the same 0.345 height as the button
            // row, so they flank the centred button.
            leftArrowButton = new ArrowButton(new Vector2(_width * 0.14f, _height * 0.345f), levelLeftArrowSprite);
            rightArrowButton = new ArrowButton(new Vector2(_width * 0.86f, _height * 0.345f), levelRightArrowSprite);

            //back button
            backButtonText = "[Back]";

            backButtonPosition = new Vector2(_width * 0.23f, _height * 0.83f);
            
            // Highlighted from the start, since the back button is not part of the scrolling
            // strip.
            backButton = new Button(backButtonPosition, backButtonText, true, testFont);
            backButton.Highlighted = true;

            //gets if adventure or arcade mode and adds a + for adventure. is a hacky method to do it.
            List<int> checkAdventureList;
            checkAdventureList = ScriptParser.ParseToIntList(ScriptParser.RetrieveLine(7));
            levelSelectText = "Select A Level";
            if (checkAdventureList[0] == 1)
            {
                levelSelectText = "Select A Level+";
            }
            levelSelectTextPosition = new Vector2(_width * 0.5f, _height * 0.14f);
            // Measured after the text is chosen, so the origin centres whichever heading is shown.
            levelSelectTextOrigin = new Vector2(testFont.MeasureString(levelSelectText).X * 0.5f, testFont.MeasureString(levelSelectText).Y * 0.5f);
            levelSelectTextScale = resScale;
            
            // Twelve names in button order; Draw picks the one at levelButtonsIndex.
            levelNames = new List<string>() { "It's Meal Time", "Frail Blue Dot", "Wormwood", "Ocean of Violence", "Squid March", "Gates of Heaven", "Centipiety", "Let Us Pray", "The Lord's Favorite", "That's Rotten Meat", "Morning Prayers", "A Torrent of Faces" };
            levelNamePosition = new Vector2(_width * 0.5f, _height * 0.55f);
            levelNameScale = 1.3f * resScale;

            //level descriptions
            descriptionsFile = "DarkStarsAnd.Resources.LevelDescriptions.txt";
            // Must hold at least twelve entries, one per level in button order, because Draw
            // indexes it by levelButtonsIndex.
            levelDescriptions = ScriptParser.ReadFile(descriptionsFile);

            // Zero origin anchors the wrapped description at its top-left corner, unlike the
            // centred name and heading.
            levelDescriptionOrigin = new Vector2(0, 0);
            levelDescriptionPosition = new Vector2(_width * 0.1f, _height * 0.6f);
            levelDescriptionScale = 0.9f * resScale;

            levelScorePosition = new Vector2(_width * 0.5f, _height * 0.76f);
            levelScoreScale = 0.9f * resScale;

            //brainsKilled saved information
            brainsKilled = 0;
            List<int> brainsKilledList;
            brainsKilledList = new List<int>();
            // Every integer on the fourth line is added up and shown out of four; for example
            // values 1, 0, 1, 1 give "3 / 4".
            brainsKilledList = ScriptParser.ParseToIntList(Encryption.Decrypt(encryptedList[3], myKey));
            foreach (int i in brainsKilledList)
            {
                brainsKilled += i;
            }
            

            brainsTextPosition = new Vector2(_width * 0.7f, _height * 0.82f);
            brainsKilledScale = 0.9f * resScale;
            brainsKilledText = Convert.ToString(brainsKilled) + " / 4";

            backgroundSprite = contentManager.Load<Texture2D>("Planets/catacomb3");
            background2Sprite = contentManager.Load<Texture2D>("Stars/newGiantStarfield");
            backgroundPosition = new Vector2(_width * 0.5f, _height * 0.5f);
            // Centre origins make the starfield rotate about its middle and keep both layers
            // centred on the screen.
            backgroundOrigin = new Vector2((backgroundSprite.Width / 2f), (backgroundSprite.Height * 0.5f));
            background2Origin = new Vector2(background2Sprite.Width / 2f, (background2Sprite.Height * 0.5f));
            backgroundScale = 2.0f * resScale;
            backgroundRadians = 0f;

            //torch flame sheet
            candleFlameSheet = contentManager.Load<Texture2D>("Planets/candleFlickerSheet");
            // Both candles share one flame sheet and sit at 14% and 84% of the width, at
            // mid-height.
            candle1Flicker = new Animation(new Vector2(_width * 0.14f, _height * 0.5f), candleFlameSheet, Color.White, new Vector2(4f, 1f), 150, new Vector2(2f * resScale, 2f * resScale), 0f, 0.8f, true, "bottom middle");
            candle2Flicker = new Animation(new Vector2(_width * 0.84f, _height * 0.5f), candleFlameSheet, Color.White, new Vector2(4f, 1f), 150, new Vector2(2f * resScale, 2f * resScale), 0f, 0.8f, true, "bottom middle");

            backgroundOpacity = 1f;

            //blackscreen opacity settings
            blackOpacity = 0;
            isFading = false;
            // At this rate, fading from 0 takes about 2.2 seconds of game time.
            fadeSpeed = 0.00045f;
            blackScreen = contentManager.Load<Texture2D>("Menus/black box");


            //songs!
            menuSong = contentManager.Load<Song>("Songs/2.UponTheAltar");
            // The menu song only starts when sound is on and the game has control of the media
            // player.
            if (VolumeControl.SoundOn && MediaPlayer.GameHasControl == true)
            {
                MediaPlayer.Volume = VolumeControl.MusicVolume;
                MediaPlayer.Play(menuSong);
            }

            //parsing levels
            timeOffset = 0;
            gameplayFiles = new List<string>();
            backgroundFiles = new List<string>();
            storyFiles = new List<string>();

            gameplayScripts = new List<List<string>>();
            backgroundScripts = new List<List<string>>();
            storyScripts = new List<List<string>>();

            //button scrolling variables
            buttonsAreScrolling = false;
            buttonScrollSpeed = 0f;                        
            // Pressing right uses the negative minimum speed and pressing left the positive
            // maximum.
            buttonScrollMaxSpeed = _width * 1.25f;
            buttonScrollMinSpeed = -(_width * 1.25f);
            buttonCenter = new Vector2(_width * 0.5f, _height * 0.32f);
            // Only the X of the highlighted button is tested against this window, so it sets the
            // horizontal stop point of the strip.
            buttonStopWindow = new Vector2(_width * 0.48f, _width * 0.52f);            
            levelPreviewsList = new List<Texture2D>();

            //Populate list of level preview sprites for animation to draw
            for (int i = 1; i < 13; i++)
            {
                // Produces names level1PreviewSprite through level12PreviewSprite; level 11 loads
                // a different texture instead of its numbered one.
                string spriteName = "Buttons/level" + i + "PreviewSprite";
                Texture2D previewSprite;
                if (i == 11) //that is, the arcade level
                {
                    previewSprite = contentManager.Load<Texture2D>("Ships/transparent ship");
                }                
                else
                {
                    previewSprite = contentManager.Load<Texture2D>(spriteName);
                }
                
                levelPreviewsList.Add(previewSprite);
            }

            //populating gameplay, background, and story script lists with text files. 
            for (int i = 1; i < 13; i++)
            {
                // Script lists share index i - 1 with the buttons, which is why PlayState later
                // gets the entries at indexFromButton - 1.
                gameplayFiles.Add("DarkStarsAnd.Resources.level" + i + "Gameplay.txt");
                backgroundFiles.Add("DarkStarsAnd.Resources.level" + i + "Background.txt");
                storyFiles.Add("DarkStarsAnd.Resources.level" + i + "Story.txt");

                gameplayScripts.Add(ScriptParser.ReadFile(gameplayFiles[i-1]));
                backgroundScripts.Add(ScriptParser.ReadFile(backgroundFiles[i-1]));
                storyScripts.Add(ScriptParser.ReadFile(storyFiles[i-1]));

                //for arcade sized buttons
                Vector2 buttonPos = new Vector2(_width * 0.5f + (_width * 0.7f) * (i - 1), _height * 0.345f);
                
                // Buttons are spaced 0.7 screen widths apart starting at the centre: at 800 pixels
                // wide, level 1 is at 400, level 2 at 960 and level 12 at 6560. Each button
                // receives its 1-based level number and the negated unlock flag.
                levelButtons.Add(new LevelSelectButton(buttonPos, levelPreviewsList[i - 1], 1.0f, new Vector2(1.5f * resScale, 1.5f * resScale), i, !levelLocksBoolList[i - 1])); 
            }

            // Zero means no level has been tapped yet; a tap later sets it to a value from 1 to
            // 12.
            indexFromButton = 0;

            }
            
        #region Update
        /// <summary>
        /// Each frame resets pressed flags, updates animations and input, then handles input only
        /// while not fading. It moves the highlight last, steps the scroll, refreshes the score
        /// strings, and advances the fade toward launching the level.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
           //update level buttons each call
            foreach (LevelSelectButton levelButton in levelButtons)
            {
                // Pressed is cleared on every frame and set again only while a hold stays over the
                // button, so releasing drops the pressed look.
                levelButton.pressed = false;
                levelButton.Update(gameTime);
            }

            // Input must be updated before InputSnapshots is read below, or this frame's touches
            // would be missed.
            inputTranslator.Update(gameTime);
            leftArrowButton.pressed = false;
            rightArrowButton.pressed = false;

            //planet spin stuff
            backgroundRadians += MyMathHelper.DegreesToRadians(3f) * gameTime.ElapsedGameTime.Milliseconds / 1000f;

            backButton.Update(gameTime);
            candle1Flicker.Update(gameTime);
            candle2Flicker.Update(gameTime);
            
            // Only the first snapshot's location is used for every hit test this frame.
            if (inputTranslator.InputSnapshots.Count > 0)
            {
                inputSnapshots = inputTranslator.InputSnapshots;
                newCoords = GameStateManager.GetTouchScale(inputSnapshots[0].Loc);
            }

            //if not fading
            if (!isFading)
            {
                // The Back input stops the menu music, then swaps this state for the main menu by
                // popping before pushing.
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots))
                {
                    //Stop menu music
                    if (MediaPlayer.State == MediaState.Playing)
                    {
                        MediaPlayer.Stop();
                    }

                    stateManager.PopGameState();
                    stateManager.PushGameState(new MainMenuState(game));
                }

                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
                {
                    // A tap on the back button returns to the main menu the same way; this check
                    // runs even while the strip is scrolling.
                    if (backButton.CheckMouseOver(newCoords))
                    {
                        stateManager.PopGameState();
                        stateManager.PushGameState(new MainMenuState(game));
                    }

                    
                }

                //if buttons are not scrolling
                if (!buttonsAreScrolling)
                {
                    //checking to see if arrows are pressed
                    if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots))
                    {
                        // These flags only mark the arrows as pressed; the index changes below do
                        // the moving.
                        if (leftArrowButton.CheckMouseOver(newCoords))
                        {
                            leftArrowButton.pressed = true;
                        }

                        if (rightArrowButton.CheckMouseOver(newCoords))
                        {
                            rightArrowButton.pressed = true;
                        }
                    }

                    //moving the buttons if arrows pressed.
                    if (levelButtonsIndex < levelButtons.Count - 1)
                    {
                        // Right is checked only when the highlight is not on the last button, so
                        // the strip cannot scroll past level 12.
                        if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots) || InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots))
                        {
                            if (rightArrowButton.CheckMouseOver(newCoords))
                            {

                                // Moving the highlight right and giving a negative speed slides
                                // the strip left until the next button reaches the centre window.
                                levelButtonsIndex++;
                                if (levelButtonsIndex > levelButtons.Count - 1)
                                {
                                    levelButtonsIndex = 0;
                                }
                                // Scrolling begins now, and the guard above keeps further arrow
                                // input out until the strip stops.
                                buttonScrollSpeed = buttonScrollMinSpeed;
                                buttonsAreScrolling = true;
                            }
                        }
                    }

                    // Left is checked only when the highlight is past the first button.
                    if (levelButtonsIndex != 0)
                    {
                        if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots) || InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots))
                        {
                            if (leftArrowButton.CheckMouseOver(newCoords))
                            {
                                levelButtonsIndex--;
                                if (levelButtonsIndex < 0)
                                {
                                    levelButtonsIndex = levelButtons.Count - 1;
                                }
                                // A positive speed slides the strip right, bringing the previous
                                // button to the centre.
                                buttonScrollSpeed = buttonScrollMaxSpeed;
                                buttonsAreScrolling = true;


                            }
                        }
                    }

                    //if a button is pressed, do stuff
                    if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
                    {
                        // A tap starts a level only when it lands on an unlocked button that is
                        // also highlighted, so tapping a partly visible neighbour does nothing.
                        for (int i = 0; i < levelButtons.Count; i++)
                        {
                            if (!levelButtons[i].Locked)
                            {
                                if (levelButtons[i].CheckMouseOver(newCoords))
                                {
                                    if (levelButtons[i].Highlighted)
                                    {
                                        indexFromButton = levelButtons[i].LevelIndex;
                                        // Input handling stops from this frame on, and the fade
                                        // section below takes over.
                                        isFading = true;
                                    }
                                }
                            }

                        }
                    }

                    //if a button is being pressed, set its sprite to pressed
                    if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots))
                    {
                        // Scans only for the highlighted unlocked button under a hold, so only the
                        // centred button can show as pressed.
                        for (int i = levelButtons.Count - 1; i >= 0; i--)
                        {
                            if (levelButtons[i].Highlighted)
                            {
                                if (!levelButtons[i].Locked)
                                {
                                    if (levelButtons[i].CheckMouseOver(newCoords))
                                    {
                                        levelButtons[i].pressed = true;
                                    }
                                }
                            }
                        }
                    }
                }


                // Marks the back button pressed while a hold stays over it; the flag is not
                // cleared in this method.
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots) && !backButton.pressed)
                {
                    if (backButton.CheckMouseOver(newCoords))
                    {
                        backButton.pressed = true;
                    }
                }

                //setting the highlighted button last simplifies things
                levelButtons[levelButtonsIndex].Highlighted = true;
                for (int i = 0; i < levelButtons.Count; i++)
                {
                    if (i != levelButtonsIndex)
                    {
                        levelButtons[i].Highlighted = false;
                    }
                }

                if (levelButtons[levelButtonsIndex].Highlighted)
                {
                    // Scrolling stops only when the highlighted button's X is strictly inside the
                    // window. At 800 pixels wide and 16 ms per frame each step is 16 pixels, which
                    // cannot jump the 32-pixel window.
                    if (levelButtons[levelButtonsIndex].Position.X > buttonStopWindow.X && levelButtons[levelButtonsIndex].Position.X < buttonStopWindow.Y)
                    {
                        buttonScrollSpeed = 0f;

                        buttonsAreScrolling = false;
                    }
                }
                
                if (buttonsAreScrolling)
                {
                    for (int i = 0; i < levelButtons.Count; i++)
                    {
                        // Each button moves by speed times elapsed seconds, for example 1000
                        // pixels per second over 16 ms gives 16 pixels.
                        levelButtons[i].MoveHorizontally(buttonScrollSpeed * (gameTime.ElapsedGameTime.Milliseconds * 0.001f));
                    }
                }
            }
                //Update the soul score and maw score for the currently selected level
                levelScore = Convert.ToString(levelScoresList[levelButtonsIndex]);
                mawScore = Convert.ToString(mawScoresList[levelButtonsIndex]);



                #region Fading
                //for fading into the difficulty selection
                if (isFading == true)
                {
                
                    // Each frame adds fadeSpeed per elapsed millisecond and scales the music
                    // volume by 0.98, so the sound dies away with the picture.
                    if (this.blackOpacity < 1)
                    {
                        blackOpacity += fadeSpeed * gameTime.ElapsedGameTime.Milliseconds;
                        //fading out the volume as well, whynot.
                        MediaPlayer.Volume *= 0.98f;
                    }
                    else //fully faded out, go to the new level
                    {
                        // Once opacity reaches 1 the menu music is stopped before the level song
                        // is chosen.
                        if (MediaPlayer.State == MediaState.Playing)
                        {
                            MediaPlayer.Stop();
                        }

                        // Maps the 1-based level number to its song; several levels share a song.
                        // A value outside 1 to 12 matches no case and leaves levelSong unchanged.
                        switch (indexFromButton)
                        {
                            case 1: //It's Meal Time
                                levelSong = contentManager.Load<Song>("Songs/8.NightOfTheCreeps");
                                break;
                            case 2: //Frail Blue Dot
                                levelSong = contentManager.Load<Song>("Songs/3.PraesidiumPulse");
                                break;
                            case 3: //Wormwood
                                levelSong = contentManager.Load<Song>("Songs/5.DeathMarch");
                                break;
                            case 4: //Ocean of Violence
                                levelSong = contentManager.Load<Song>("Songs/4.Grandma\'sPit");
                                break;
                            case 5: //Squid March
                                levelSong = contentManager.Load<Song>("Songs/5.DeathMarch");
                                break;
                                
                            case 6: //Gates of Heaven
                                levelSong = contentManager.Load<Song>("Songs/6.VeryScary");
                                break;
                            case 7: //Centipiety
                                levelSong = contentManager.Load<Song>("Songs/4.Grandma\'sPit");
                                break;
                            case 8: //Let Us Pray
                                levelSong = contentManager.Load<Song>("Songs/5.DeathMarch");
                                break;
                            case 9: //The Lord's Favorite
                                levelSong = contentManager.Load<Song>("Songs/7.LetUsPray");
                                break;
                            case 10: //That's Rotten Meat
                                levelSong = contentManager.Load<Song>("Songs/6.VeryScary");
                                break;
                            case 11: //Morning Prayers/Arcade Level
                                levelSong = contentManager.Load<Song>("Songs/8.NightOfTheCreeps");
                                break;
                            case 12: //A Torrent of Faces
                                levelSong = contentManager.Load<Song>("Songs/9.ATorrentOfFaces");
                                break;
                        }
                        // The new state is pushed without popping, so this menu stays on the stack
                        // beneath PlayState and is passed in as a reference. The tapped button
                        // must be the highlighted one, so levelButtonsIndex equals indexFromButton
                        // - 1 and both index the same level.
                        stateManager.PushGameState(new PlayState(game, levelButtonsIndex, timeOffset, modList, gameplayScripts[indexFromButton - 1], backgroundScripts[indexFromButton - 1], storyScripts[indexFromButton - 1], levelSong, this));

                    }
                }
            #endregion
        }
        #endregion

        #region Parsing for Draw
        /// <summary>
        /// Greedy word wrap: words are added to the current line until the next word would push its
        /// measured length past 0.85 screen widths divided by the description scale. The limit is
        /// in unscaled font units because DrawString applies the scale afterwards; at 800 wide and
        /// 0.9 scale it is about 756 units, drawn about 680 pixels wide. A word longer than the
        /// limit still gets its own line, and every line keeps a trailing space.
        /// </summary>
        string ParseText(string newString, float newWidth)
        {
            string parsedString = string.Empty;
            string parseIn = string.Empty;

            string[] words = newString.Split(' ');
            foreach (string word in words)
            {
                if (testFont.MeasureString(parseIn + word).Length() > _width * 0.85f / levelDescriptionScale)
                {
                    parsedString += parseIn + '\n';
                    parseIn = string.Empty;

                }
                parseIn = parseIn + word + ' ';
            }
            parsedString += parseIn;
            return parsedString;
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draw order sets layering: the rotating starfield, the fixed catacomb, candles, buttons,
        /// texts, controls, and the fade overlay last so it covers everything.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background2Sprite, backgroundPosition, null, Color.White * backgroundOpacity, backgroundRadians, background2Origin, backgroundScale, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(backgroundSprite, backgroundPosition, null, Color.White * backgroundOpacity, 0f, backgroundOrigin, backgroundScale, SpriteEffects.None, 0.0f);
            candle1Flicker.Draw(spriteBatch);
            candle2Flicker.Draw(spriteBatch);
            foreach (LevelSelectButton levelButton in levelButtons)
            {
                levelButton.Draw(spriteBatch);
            }

            //Texts
            spriteBatch.DrawString(testFont, levelSelectText, levelSelectTextPosition, Color.FloralWhite, 0.0f, levelSelectTextOrigin, levelSelectTextScale, SpriteEffects.None, 0.0f);

            //draw the level name.
            spriteBatch.DrawString(testFont, levelNames[levelButtonsIndex], levelNamePosition, Color.FloralWhite, 0.0f, new Vector2(testFont.MeasureString(levelNames[levelButtonsIndex]).X * 0.5f, testFont.MeasureString(levelNames[levelButtonsIndex]).Y * 0.5f), levelNameScale, SpriteEffects.None, 0.0f);
            



            // A locked level shows a centred "???" instead of its description; only its name stays
            // visible.
            if (!levelButtons[levelButtonsIndex].Locked)
            {
                spriteBatch.DrawString(testFont, ParseText(levelDescriptions[levelButtonsIndex] , _width), levelDescriptionPosition, Color.SandyBrown, 0.0f, levelDescriptionOrigin, levelDescriptionScale, SpriteEffects.None, 0.0f);
            }
            else
            {
                spriteBatch.DrawString(testFont, "???", new Vector2(_width * 0.5f, _height * 0.61f), Color.SandyBrown, 0.0f, new Vector2(testFont.MeasureString("???").X * 0.5f, testFont.MeasureString("???").Y * 0.5f), levelDescriptionScale, SpriteEffects.None, 0.0f);
            }

            //Soul Score
            spriteBatch.DrawString(testFont, "Soul Score: " + levelScores[levelButtonsIndex], levelScorePosition, Color.SandyBrown, 0.0f, new Vector2((testFont.MeasureString("Soul Score: ").X + testFont.MeasureString(levelScores[levelButtonsIndex].ToString()).X) * 0.5f, testFont.MeasureString("Soul Score: "+" ").Y * 0.5f), levelScoreScale, SpriteEffects.None, 0.0f);
            
            // Brains text is anchored at its top-left, and the tiny brain sprite is drawn 50
            // scaled pixels to its right.
            spriteBatch.DrawString(testFont, brainsKilledText, brainsTextPosition, Color.FloralWhite, 0.0f, new Vector2(0, 0), brainsKilledScale, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(tinyBrainSprite, new Vector2(brainsTextPosition.X + 50 * resScale, brainsTextPosition.Y), null, Color.White, 0.0f, tinyBrainOrigin, 2.0f * resScale, SpriteEffects.None, 0.0f);

            leftArrowButton.Draw(spriteBatch);
            rightArrowButton.Draw(spriteBatch);
            backButton.Draw(spriteBatch);

            // The overlay is drawn only while fading, at opacity blackOpacity, over the whole play
            // window.
            if (isFading)
            {
                spriteBatch.Draw(blackScreen, new Rectangle(0, 0, Resolution.PlayWindowWidth, Resolution.PlayWindowHeight), Color.Black * blackOpacity);
            }
        }
        #endregion
    }
}
