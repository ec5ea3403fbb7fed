/*
 * Builds a fixed CSS stylesheet as text. GetHtmlStyle creates a throwaway HtmlStyle and asks
 * CreateHtmlStyle for a dictionary that maps each selector to an HtmlStyleModel. It then renders
 * every pair as a rule block, and each model turns its own property dictionary into declaration
 * lines. No state is kept between calls, so each call rebuilds the whole sheet from the hard-coded
 * values. Selectors, and property names within one model, must be unique, because Dictionary.Add
 * throws ArgumentException on a repeated key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Service.Export.Style
{
    /// <summary>
    /// Static entry point plus the private table of rules; instances carry no fields and exist so
    /// the instance method can be called.
    /// </summary>
    public class HtmlStyle
    {
        /// <summary>
        /// Returns the whole stylesheet; an empty rule table would give an empty string.
        /// </summary>
        public static string GetHtmlStyle()
        {
            var dirInfo = new HtmlStyle().CreateHtmlStyle();
            StringBuilder sb = new StringBuilder();

            // Rules are written in the dictionary's enumeration order, and CSS lets the later of
            // two equally specific rules win, so output order matters for conflicts such as an
            // element carrying both the RIGHT and LEFT classes.
            foreach (var keyValuePair in dirInfo)
            {
                // For img the text comes out as the lines "img { ", " border: none;", "max-width:
                // 320px;", " " and "  } "; CSS ignores the extra whitespace.
                sb.Append(string.Format("{0} {1} \n {2} \n  {3} \n", keyValuePair.Key, "{", keyValuePair.Value.ConvertPropertyToString(), "}"));
            }



            // The result is bare rule blocks with no wrapping style element, so the caller must
            // place the text wherever CSS is expected.
            return sb.ToString();
        }
        /// <summary>
        /// Builds the selector-to-declarations table: one HtmlStyleModel per selector, filled
        /// property by property, then added under its selector text.
        /// </summary>
        private Dictionary<string, HtmlStyleModel> CreateHtmlStyle()
        {
            //body {margin:0px;padding:0px;font:normal 12px \"Lucida Grande\", \"Lucida Sans Unicode\", \"Arial\";color:#333;background:#eee;padding-bottom:30px;}
            Dictionary<string, HtmlStyleModel> styleDictionary = new Dictionary<string, HtmlStyleModel>();

            // The universal selector gives every element zero margin and padding, the font stack
            // and the default text color; more specific rules below, such as .top and .cont h1,
            // override color where they set it.
            HtmlStyleModel htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("margin", "0");
            htmlStyleModel.PropertyDictionary.Add("padding", "0");
            htmlStyleModel.PropertyDictionary.Add("font", "normal 12px \"Lucida Grande\", \"Lucida Sans Unicode\", \"Arial\"");
            // The leading space survives as "color:  #333;", which CSS reads the same as without
            // it.
            htmlStyleModel.PropertyDictionary.Add("color", " #333");
            styleDictionary.Add("*", htmlStyleModel);


            // A fresh model is needed for every selector: reusing the previous instance would make
            // two selectors share one property dictionary, and the next Add of an existing
            // property name would throw.
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "#eee");
            // Only the page background is set on body; margin, padding, font and color come from
            // the universal rule above.
            styleDictionary.Add("body", htmlStyleModel);
            //img{border:none; max-width:320px;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("border", "none");
            // Caps every image at 320px wide; .block_table img later narrows this to 200px inside
            // tables, because a class-plus-element selector is more specific than img alone.
            htmlStyleModel.PropertyDictionary.Add("max-width", "320px");
            styleDictionary.Add("img", htmlStyleModel);
            //.wrap{width:640px;margin:0 auto;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "640px");
            // Makes a 640px column centered horizontally: auto left and right margins split the
            // leftover width, for example 160px on each side in a 960px window.
            htmlStyleModel.PropertyDictionary.Add("margin", "0 auto");
            styleDictionary.Add(".wrap", htmlStyleModel);
            //.top{width:100%;height:42px;background:#3dc79c;text-align: center;color: #fff;font-size: 18px;font-weight: bolder;line-height: 42px;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "100%");
            htmlStyleModel.PropertyDictionary.Add("height", "42px");
            htmlStyleModel.PropertyDictionary.Add("background", "#3dc79c");
            htmlStyleModel.PropertyDictionary.Add("text-align", "center");
            htmlStyleModel.PropertyDictionary.Add("font-size", "18px");
            htmlStyleModel.PropertyDictionary.Add("color", "#fff");
            htmlStyleModel.PropertyDictionary.Add("font-weight", "bolder");
            // Line height equals the 42px height, so a single line of header text sits vertically
            // centered in the bar.
            htmlStyleModel.PropertyDictionary.Add("line-height", "42px");
            styleDictionary.Add(".top", htmlStyleModel);
            //.cont{background:#fff;padding:18px;min-height:300px;float:left;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "#fff");
            htmlStyleModel.PropertyDictionary.Add("padding", "18px");
            htmlStyleModel.PropertyDictionary.Add("min-height", "300px");
            // With min-height 300px plus 18px padding at top and bottom, the box is at least 336px
            // tall; floating lets it size to its content.
            htmlStyleModel.PropertyDictionary.Add("float", "left");
            styleDictionary.Add(".cont", htmlStyleModel);
            //.cont h1{width:600px;height:32px;font-size:20px;color:#000;border-bottom:1px solid #e5e5e5;}
            htmlStyleModel = new HtmlStyleModel();
            // 600px of heading plus .cont's 18px padding on each side totals 636px.
            htmlStyleModel.PropertyDictionary.Add("width", "600px");
            htmlStyleModel.PropertyDictionary.Add("height", "32px");
            htmlStyleModel.PropertyDictionary.Add("font-size", "20px");
            htmlStyleModel.PropertyDictionary.Add("color", "#000");
            htmlStyleModel.PropertyDictionary.Add("border-bottom", "1px solid #e5e5e5");
            styleDictionary.Add(".cont h1", htmlStyleModel);
            //.date{font-size: 14px;color:#919191;margin:20px 0 0 250px;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("font-size", "14px");
            htmlStyleModel.PropertyDictionary.Add("color", "#919191");
            // Margin shorthand is top, right, bottom, left: 20px above the date and a 250px left
            // indent.
            htmlStyleModel.PropertyDictionary.Add("margin", "20px 0 0 250px");
            styleDictionary.Add(".date", htmlStyleModel);
            //.imessage{font-size: 14px;color:#919191;text-align:center;margin:20px 0 -10px 0;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("font-size", "14px");
            htmlStyleModel.PropertyDictionary.Add("color", "#919191");
            htmlStyleModel.PropertyDictionary.Add("text-align", "center");
            // The negative 10px bottom margin pulls the following content 10px closer under this
            // centered line.
            htmlStyleModel.PropertyDictionary.Add("margin", "20px 0 -10px 0");
            styleDictionary.Add(".imessage", htmlStyleModel);
            //.RIGHT{float:right}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("float", "right");
            // Class matching is case-sensitive, so markup must use RIGHT and LEFT in capitals.
            styleDictionary.Add(".RIGHT", htmlStyleModel);
            //.LEFT{float:left}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("float", "left");
            styleDictionary.Add(".LEFT", htmlStyleModel);
            //.left_top{width: 14px;background: url(img/left_top.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "14px");
            // url(img/...) is resolved against the location of the document that holds the
            // stylesheet, so these images must sit in an img folder next to it; no-repeat draws
            // each one once.
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/left_top.png) no-repeat");
            styleDictionary.Add(".left_top", htmlStyleModel);
            //.right_top{width: 14px;background: url(img/right_top.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "14px");
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_top.png) no-repeat");
            styleDictionary.Add(".right_top", htmlStyleModel);
            //.right_mid{background: url(img/right_mid.png) repeat-y;}
            htmlStyleModel = new HtmlStyleModel();
            // repeat-y tiles the image down the element's height, so this edge stretches with the
            // content while the no-repeat top and bottom pieces are drawn once.
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_mid.png) repeat-y");
            styleDictionary.Add(".right_mid", htmlStyleModel);
            //.left_bottom{background: url(img/left_bottom.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/left_bottom.png) no-repeat");
            styleDictionary.Add(".left_bottom", htmlStyleModel);
            //.right_bottom{width: 20px;height: 14px; background: url(img/right_bottom.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "20px");
            htmlStyleModel.PropertyDictionary.Add("height", "14px");
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_bottom.png) no-repeat");
            styleDictionary.Add(".right_bottom", htmlStyleModel);

            //.block_table{width:604px;float: left; margin: 12px 0 0 0;}
            htmlStyleModel = new HtmlStyleModel();
            // Floated left with 12px of space above it.
            htmlStyleModel.PropertyDictionary.Add("width", "604px");
            htmlStyleModel.PropertyDictionary.Add("float", "left");
            htmlStyleModel.PropertyDictionary.Add("margin", "12px 0 0 0");
            styleDictionary.Add(".block_table", htmlStyleModel);
            //.block_table tr td{max-width:302px;}
            htmlStyleModel = new HtmlStyleModel();
            // 302px is half of the table's 604px, so two cells in a row cannot together exceed the
            // table width.
            htmlStyleModel.PropertyDictionary.Add("max-width", "302px");
            // The trailing space in this selector becomes ".block_table tr td  {" in the output,
            // which CSS accepts.
            styleDictionary.Add(".block_table tr td ", htmlStyleModel);
            //.left_top2{width: 22px; background:  url(img/left_top2.png) no-repeat right;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "22px");
            // The extra keyword right places the image at the element's right edge instead of the
            // default left.
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/left_top2.png) no-repeat right");
            styleDictionary.Add(".left_top2", htmlStyleModel);
            //.right_top2{width: 14px;height: 14px;background: url(img/right_top2.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "14px");
            htmlStyleModel.PropertyDictionary.Add("height", "14px");
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_top2.png) no-repeat");
            styleDictionary.Add(".right_top2", htmlStyleModel);
            //.right_mid2{background:  url(img/right_mid2.png) repeat-y right;}
            htmlStyleModel = new HtmlStyleModel();
            // The leading space here, as in left_bottom3's value, is kept in the output and
            // ignored by CSS; repeat-y with right keeps the tiled strip on the right edge.
            htmlStyleModel.PropertyDictionary.Add("background", " url(img/right_mid2.png) repeat-y right");
            styleDictionary.Add(".right_mid2", htmlStyleModel);
            //.left_bottom2{background: url(img/left_bottom2.png) no-repeat left;width: 22px;height: 14px;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/left_bottom2.png) no-repeat left");
            htmlStyleModel.PropertyDictionary.Add("width", "22px");
            htmlStyleModel.PropertyDictionary.Add("height", "14px");
            styleDictionary.Add(".left_bottom2", htmlStyleModel);
            //.right_bottom2{  background: url(img/right_bottom2.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_bottom2.png) no-repeat");
            styleDictionary.Add(".right_bottom2", htmlStyleModel);
            //.left_top3{width: 14px; background: url(img/left_top3.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "14px");
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/left_top3.png) no-repeat");
            styleDictionary.Add(".left_top3", htmlStyleModel);
            //.right_top3{width: 14px; background: url(img/right_top3.png)  no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "14px");
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_top3.png) no-repeat");
            styleDictionary.Add(".right_top3", htmlStyleModel);
            //.right_mid3{background: url(img/right_mid3.png) repeat-y;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_mid3.png) repeat-y");
            styleDictionary.Add(".right_mid3", htmlStyleModel);
            //.left_bottom3{ background: url(img/left_bottom3.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", " url(img/left_bottom3.png) no-repeat");
            styleDictionary.Add(".left_bottom3", htmlStyleModel);
            //.right_bottom3{width: 20px; height: 14px; background: url(img/right_bottom3.png) no-repeat;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("width", "20px");
            htmlStyleModel.PropertyDictionary.Add("height", "14px");
            htmlStyleModel.PropertyDictionary.Add("background", "url(img/right_bottom3.png) no-repeat");
            styleDictionary.Add(".right_bottom3", htmlStyleModel);

            //.bg_color{background:#20a8fe;color:#fff;}
            htmlStyleModel = new HtmlStyleModel();
            // Colored fills with white text; bg_color2 sets only a background, so its text keeps
            // the #333 that the universal rule sets.
            htmlStyleModel.PropertyDictionary.Add("background", "#20a8fe");
            htmlStyleModel.PropertyDictionary.Add("color", "#fff");
            styleDictionary.Add(".bg_color", htmlStyleModel);
            //.bg_color2{background:#e9e9ed;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "#e9e9ed");
            styleDictionary.Add(".bg_color2", htmlStyleModel);
            //.bg_color3{background:#79eb60;color:#fff;}
            htmlStyleModel = new HtmlStyleModel();
            htmlStyleModel.PropertyDictionary.Add("background", "#79eb60");
            htmlStyleModel.PropertyDictionary.Add("color", "#fff");
            styleDictionary.Add(".bg_color3", htmlStyleModel);

            //.block_table img{max-width:200px; height:auto; vertical-align:middle; margin:0 10px;}
            htmlStyleModel = new HtmlStyleModel();
            // height auto keeps the aspect ratio when max-width shrinks an image, and
            // vertical-align middle lines images up with the text beside them.
            htmlStyleModel.PropertyDictionary.Add("max-width", "200px");
            htmlStyleModel.PropertyDictionary.Add("height", "auto");
            htmlStyleModel.PropertyDictionary.Add("vertical-align", "middle");
            // Two-value margin: 0 top and bottom, 10px left and right.
            htmlStyleModel.PropertyDictionary.Add("margin", " 0 10px");
            styleDictionary.Add(".block_table img", htmlStyleModel);
            // The caller gets sole ownership of the table; nothing here keeps a reference to it.
            return styleDictionary;
        }

    }
    /// <summary>
    /// Holds one CSS rule's declarations, keyed by property name; a property can appear only once
    /// per rule because Add rejects duplicates.
    /// </summary>
    public class HtmlStyleModel
    {
        /// <summary>
        /// The public setter lets callers swap the dictionary; setting it to null makes
        /// ConvertPropertyToString throw.
        /// </summary>
        public Dictionary<string, string> PropertyDictionary { get; set; }
        public HtmlStyleModel()
        {
            PropertyDictionary = new Dictionary<string, string>();
        }
        /// <summary>
        /// Renders each pair as "name: value;" on its own line, so width and 640px give "width:
        /// 640px;"; an empty dictionary yields an empty string and a rule block with no
        /// declarations.
        /// </summary>
        public string ConvertPropertyToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var keyValuePair in PropertyDictionary)
            {
                sb.Append(string.Format("{0}: {1};\n", keyValuePair.Key, keyValuePair.Value));
            }
            return sb.ToString();
        }
    }
}
