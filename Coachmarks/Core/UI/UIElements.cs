/*
 * Concrete element types held by a scene and turned into views by the Android ElementFactory: an
 * image, a single text label, and a label made of several separately styled strings. Graphic and
 * Label expose their constructor values through getters only, while MultiStringLabel uses settable
 * properties. Each element carries an ElementPosition that decides where its measured view is
 * placed.
 */
using Coachmarks.Core.Abstract;
using System.Collections.Generic;

namespace Coachmarks.Core.UI
{
    public class Graphic : IGraphic
    {
        string _filepath;
        int _rotation;
        ElementPosition _position;
        public Graphic(ElementPosition position,string filepath, int rotation)
        {
            _filepath = filepath;
            _rotation = rotation;
            _position = position;
        }
        
        /// <summary>
        /// The Android renderer parses this string with int.Parse as a drawable resource id, so it
        /// must hold an integer.
        /// </summary>
        public string Filepath
        {
            get
            {
                return _filepath;
            }
        }

        /// <summary>
        /// Assigned to the view's Rotation, which is in degrees, after the image has been
        /// positioned.
        /// </summary>
        public int Rotation
        {
            get
            {
                return _rotation;
            }
        }

        public ElementPosition Position
        {
            get
            {
                return _position;
            }
        }
    }


    public class Label : ILabel
    {
        string _text;
        ElementPosition _elementPosition;
        TextOptions _textOptions;
        BackgroundOptions _backgroundOptions;
        /// <summary>
        /// textOptions defaults to null, but the Android renderer reads TextOptions.Color and
        /// FontSize, so labels shown there need it. A null backgroundOptions means no padding and
        /// no background.
        /// </summary>
        public Label(string text, ElementPosition position, TextOptions textOptions = null, BackgroundOptions backgroundOptions = null)
        {
            _text = text;
            _elementPosition = position;
            _textOptions = textOptions;
            _backgroundOptions = backgroundOptions;
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public BackgroundOptions BackgroundOptions
        {
            get
            {
                return _backgroundOptions;
            }
        }

        public TextOptions TextOptions
        {
            get
            {
                return _textOptions;
            }
        }

        public ElementPosition Position
        {
            get
            {
                return _elementPosition;
            }
        }
    }

    public class TextElementForMultilineLabel
    {
        string _text;
        TextOptions _options;
        /// <summary>
        /// The renderer reads Color, FontSize and Bolded from options for every string, so options
        /// must not be null.
        /// </summary>
        public TextElementForMultilineLabel(string text, TextOptions options)
        {
            _text = text;
            _options = options;

        }

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public TextOptions Options
        {
            get
            {
                return _options;
            }
        }
    }
    public class MultiStringLabel : IMultiStringLabel
    {
        public MultiStringLabel(List<TextElementForMultilineLabel> elementView, BackgroundOptions options, ElementPosition elementPosition)
        {
            textElements = elementView;
            BackgroundOptions = options;
            Position = elementPosition;
        }
        /// <summary>
        /// The strings are drawn top to bottom in list order, inside one shared background.
        /// </summary>
        public List<TextElementForMultilineLabel> textElements { get; set; }

        public BackgroundOptions BackgroundOptions { get; set; }

        public ElementPosition Position { get; set; }
    }

}
