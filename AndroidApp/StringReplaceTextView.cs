/*
 * Extends TextView so that '@string/name' tokens in its initial text are replaced by the matching
 * string resource at construction. Every constructor calls Initialize, which finds the tokens,
 * strips the prefix and looks the name up in the application package.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;
using System;
using System.Text.RegularExpressions;

namespace AndroidApp
{
    public class StringReplaceTextView : TextView
    {
        private const string REGEX = @"@string/[a-zA-Z][a-zA-Z0-9_.]+";
        private const string REGEX_START = "@string/";

        public StringReplaceTextView(Context context) : base(context)
        {
            Initialize();
        }

        public StringReplaceTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public StringReplaceTextView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }
        
        private void Initialize()
        {
            var matches = new Regex(REGEX).Matches(this.Text);
            for (int i = 0; i < matches.Count; i++)
            {
                if (matches[i].Success)
                {
                    var key = Regex.Replace(matches[i].Value, REGEX_START, String.Empty);
                    this.Text = Regex.Replace(this.Text, matches[i].Value, GetStringByResourceName(key));
                }
            }
        }

        private string GetStringByResourceName(string key)
        {
            var resId = Application.Context.Resources.GetIdentifier(key, "string", Application.Context.PackageName);
            // GetIdentifier returns 0 when no resource has that name; the bare name then goes into
            // the text, so '@string/foo_x' becomes 'foo_x'.
            if (resId != 0)
            {
                return Application.Context.Resources.GetString(resId);
            }
            else
                return(key);
        }
        
    }
}
