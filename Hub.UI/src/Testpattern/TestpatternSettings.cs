/*
 * Holds the options for a test pattern as bindable properties, each backed by a private field with
 * its own default. Every setter compares the new value with the stored one and, only on a change,
 * stores it and calls OnPropertyChanged with the property's name, so a bound view is told only
 * about real differences. DrawColors, DrawLevels and DrawImage are coupled so that choosing one
 * switches the others. NumberOfLevels is clamped to a fixed range, and LineBrush hands its
 * previous brush to the read-only BgBrush.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Hub.UI.Testpattern
{
    /// <summary>
    /// Settings for Testpattern
    /// </summary>
    public class TestpatternSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with the property's name after its backing field already holds the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null reference to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(property));
        }

        private bool drawDashedLines = true;

        public bool DrawDashedLines
        {
            get { return drawDashedLines; }
            set 
            {
                // Equal values return early, so assigning the current value raises no event; the
                // other setters follow the same rule.
                if (drawDashedLines != value)
                {
                    drawDashedLines = value;
                    OnPropertyChanged("DrawDashedLines");
                }
            }
        }

        private bool drawCircle = true;

        public bool DrawCircle
        {
            get { return drawCircle; }
            set
            {
                if (drawCircle != value)
                {
                    drawCircle = value;
                    OnPropertyChanged("DrawCircle");
                }
            }
        }

        private bool drawEllipse = true;

        public bool DrawEllipse
        {
            get { return drawEllipse; }
            set
            {
                if (drawEllipse != value)
                {
                    drawEllipse = value;
                    OnPropertyChanged("DrawEllipse");
                }
            }
        }

        private bool drawLines = true;

        public bool DrawLines
        {
            get { return drawLines; }
            set
            {
                if (drawLines != value)
                {
                    drawLines = value;
                    OnPropertyChanged("DrawLines");
                }
            }
        }

        private bool drawCrosses = true;

        public bool DrawCrosses
        {
            get { return drawCrosses; }
            set
            {
                if (drawCrosses != value)
                {
                    drawCrosses = value;
                    OnPropertyChanged("DrawCrosses");
                }
            }
        }

        /// <summary>
        /// The only shape or line flag that starts off; the others start on.
        /// </summary>
        private bool drawBackgrounds = false;

        public bool DrawBackgrounds
        {
            get { return drawBackgrounds; }
            set
            {
                if (drawBackgrounds != value)
                {
                    drawBackgrounds = value;
                    OnPropertyChanged("DrawBackgrounds");
                }
            }
        }

        /// <summary>
        /// Starts as the active one of the linked modes DrawColors, DrawLevels and DrawImage, while
        /// levels and image start false.
        /// </summary>
        private bool drawColors = true;

        public bool DrawColors
        {
            get { return drawColors; }
            set
            {
                if (drawColors != value)
                {
                    drawColors = value;
                    // Both partner flags take the opposite of the new value, so setting DrawColors
                    // to false sets DrawLevels and DrawImage to true. Their fields are written
                    // directly, so only a DrawColors event is raised.
                    drawLevels = drawImage = !value;
                    OnPropertyChanged("DrawColors");
                }
            }
        }

        private bool drawLevels = false;

        public bool DrawLevels
        {
            get { return drawLevels; }
            set
            {
                if (drawLevels != value)
                {
                    // Partners are written before drawLevels. For example, setting true while
                    // colors is on leaves colors and image false and levels true, with a single
                    // DrawLevels event.
                    drawColors = drawImage = !value;
                    drawLevels = value;
                    OnPropertyChanged("DrawLevels");
                }
            }
        }

        private ushort numberOfLevels = 8;

        public ushort NumberOfLevels
        {
            get { return numberOfLevels; }
            set
            {
                // Clamps to the range 1 to 30 before the change check: 0 becomes 1 and 45 becomes
                // 30, so assigning 45 while already at 30 raises nothing.
                if (value == 0) value = 1;
                else if (value > 30) value = 30;
                if (numberOfLevels != value)
                {
                    numberOfLevels = value;
                    OnPropertyChanged("NumberOfLevels");
                }
            }
        }

        /// <summary>
        /// Starts as Gray, and unlike NumberOfLevels the assigned value is not checked.
        /// </summary>
        private LevelType levelType = LevelType.Gray;

        public LevelType LevelType
        {
            get { return levelType; }
            set
            {
                if (levelType != value)
                {
                    levelType = value;
                    OnPropertyChanged("LevelType");
                }
            }
        }

        private bool drawImage = false;

        public bool DrawImage
        {
            get { return drawImage; }
            set
            {
                if (drawImage != value)
                {
                    // Setting DrawImage to true clears drawColors and drawLevels without raising
                    // events for them.
                    drawColors = drawLevels = !value;
                    drawImage = value;
                    OnPropertyChanged("DrawImage");
                }
            }
        }

        private bool usePixelForLines = false;

        public bool UsePixelForLines
        {
            get { return usePixelForLines; }
            set
            {
                if (usePixelForLines != value)
                {
                    usePixelForLines = value;
                    OnPropertyChanged("UsePixelForLines");
                }
            }
        }

        private bool usePixelForCrosses = false;

        public bool UsePixelForCrosses
        {
            get { return usePixelForCrosses; }
            set
            {
                if (usePixelForCrosses != value)
                {
                    usePixelForCrosses = value;
                    OnPropertyChanged("UsePixelForCrosses");
                }
            }
        }

        /// <summary>
        /// Defaults to 20, like crossTop; this field backs CrossLeft further down, not the CrossTop
        /// property that follows it.
        /// </summary>
        private double crossLeft = 20d;

        public double CrossTop
        {
            get { return crossTop; }
            set
            {
                if (crossTop != value)
                {
                    crossTop = value;
                    OnPropertyChanged("CrossTop");
                }
            }
        }

        private double crossTop = 20d;

        public double CrossLeft
        {
            get { return crossLeft; }
            set
            {
                if (crossLeft != value)
                {
                    crossLeft = value;
                    OnPropertyChanged("CrossLeft");
                }
            }
        }

        /// <summary>
        /// Backs Vert, which is declared below Horiz; vert and horiz both default to 10.
        /// </summary>
        private int vert = 10;

        public int Horiz
        {
            get { return horiz; }
            set
            {
                if (horiz != value)
                {
                    horiz = value;
                    OnPropertyChanged("Horiz");
                }
            }
        }

        private int horiz = 10;

        public int Vert
        {
            get { return vert; }
            set
            {
                if (vert != value)
                {
                    vert = value;
                    OnPropertyChanged("Vert");
                }
            }
        }

        private Brush lineBrush = Brushes.White;

        public Brush LineBrush
        {
            get { return lineBrush; }
            set
            {
                if (lineBrush != value)
                {
                    // The replaced line brush becomes the background: starting from the defaults,
                    // setting Brushes.Red leaves BgBrush as White. BgBrush has no setter and no
                    // event of its own, so it changes only here and listeners learn of it only
                    // through LineBrush.
                    bgBrush = lineBrush;
                    lineBrush = value;
                    OnPropertyChanged("LineBrush");
                }
            }
        }
        private Brush bgBrush = Brushes.Black;

        /// <summary>
        /// Read-only; it starts as Black and afterwards holds whichever line brush was in use
        /// before the latest LineBrush change.
        /// </summary>
        public Brush BgBrush
        {
            get { return bgBrush; }
        }

        private bool showDisplayInfo = true;

        public bool ShowDisplayInfo
        {
            get { return showDisplayInfo; }
            set
            {
                if (showDisplayInfo != value)
                {
                    showDisplayInfo = value;
                    OnPropertyChanged("ShowDisplayInfo");
                }
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null; the string comparison in the setter is by
        /// value, so assigning equal text raises nothing.
        /// </summary>
        private string imageUrl = "";
        public string ImageUrl
        {
            get { return imageUrl; }
            set
            {
                if (imageUrl != value)
                {
                    imageUrl = value;
                    OnPropertyChanged("ImageUrl");
                }
            }
        }

        private bool stretchImage = true;

        public bool StretchImage
        {
            get
            {
                return stretchImage;
            }
            set
            {
                if (stretchImage != value)
                {
                    stretchImage = value;
                    OnPropertyChanged("StretchImage");
                }
            }
        }
    }
}
