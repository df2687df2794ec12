using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo
{
    /// <summary>
    /// Font builder settings.
    /// </summary>
    public class FontBuildSettings : ScriptableObject {

        /// <summary>
        /// If enabled, any requests from the font builder to edit font tables will be fixed automatically.
        /// </summary>
        public bool EnableAutomaticSettingsFix = false;

        /// <summary>
        /// List of fonts settings.
        /// </summary>
        public List<FontSettings> Fonts = new List<FontSettings>();

        /// <summary>
        /// Minimum allowed font size.
        /// </summary>
        public int MinimumFontSize = 33;

        /// <summary>
        /// A maximum allowed width of a font atlas texture.
        /// </summary>
        public int MaximumAtlasWidth = 2048;

        /// <summary>
        /// A maximum allowed height of a font atlas texture.
        /// </summary>
        public int MaximumAtlasHeight = 2048;
    }

    /// <summary>
    /// A set of font settings that will be applied to a given font when building font assets.
    /// </summary>
    [System.Serializable]
    public class FontSettings {

        /// <summary>
        /// Direct reference to the font in the project.
        /// </summary>
        public Font Font = null;

        /// <summary>
        /// Optional locale name. For example, 'ru' or 'en'. Can be used as a hint to the builder if a certain glyphs set should be built for the font asset based on the active system locale of the building machine.
        /// </summary>
        public string LocaleName = "";

        /// <summary>
        /// Empty by default, like LocaleName.
        /// </summary>
        public string SecondaryLocale = "";

        /// <summary>
        /// Font size.
        /// </summary>
        public int FontSize = 36;

        /// <summary>
        /// Font padding.
        /// </summary>
        public int Padding = 5;

        /// <summary>
        /// Font line height.
        /// </summary>
        public float LineHeight = 56;

        /// <summary>
        /// Font packing mode.
        /// </summary>
        public int PackingMode = 4;

        /// <summary>
        /// Font atlas height.
        /// </summary>
        public int AtlasHeight = 1024;

        /// <summary>
        /// Font atlas width.
        /// </summary>
        public int AtlasWidth = 1024;

        /// <summary>
        /// Whether to override the font values that defined in the font itself.
        /// </summary>
        public bool OverrideFontSettings = false;
        /// <summary>
        /// Ascender through Strikethrough have no initializer, so each new entry starts with all
        /// six at 0. They follow OverrideFontSettings, which the comment above ties to replacing
        /// the font's own values.
        /// </summary>
        public float Ascender;
        public float Descender;
        public float SuperscriptOffset;
        public float SubscriptOffset;
        public float Underline;
        public float Strikethrough;

        /// <summary>
        /// Hidden field for fast detecting of the font files update. Used internally by the editor script.
        /// </summary>
        [HideInInspector]
        public int CharsetHash = 0;

        /// <summary>
        /// The list of characters that MUST be included in the font atlas.
        /// </summary>
        public string AlwaysIncludedCharacters = string.Empty;

        /// <summary>
        /// Starts as an empty list rather than null, so a freshly created entry can be iterated
        /// without a null check.
        /// </summary>
        public List<CharacterParams> OverrideSymbolSettings = new List<CharacterParams> ();
    }

    /// <summary>
    /// Size and offset values for one character, kept in FontSettings.OverrideSymbolSettings.
    /// Marked Serializable so the list is saved with the asset and shown in the Inspector.
    /// </summary>
    [Serializable]
    public class CharacterParams {
        /// <summary>
        /// This field and the four below have no initializer, so a newly added entry starts at 0.
        /// </summary>
        public int DecimalID;
        public float Width;
        public float Height;
        public float XOffset;
        public float YOffset;
    }
}
