/*
 * Plain data holder: four get/set properties, each backed by its own private field, with no
 * validation or parsing, so nothing here keeps the appearance string in step with the separately
 * stored font label, size or font object.
 */
namespace GARSALIX.Components.PDF4NET.Annotations {
    using GARSALIX.Components.PDF4NET.Graphics.Fonts;

    internal class DefaultAppearanceInfo {
        #region Public Properties

        public string DefaultAppearance
        {
            get { return this.m_DefaultStringAppearance; }
            set { this.m_DefaultStringAppearance = value; }
        }

        public string FontLabel
        {
            get { return this.m_FontLabel; }
            set { this.m_FontLabel = value; }
        }

        /// <summary>
        /// Any double is stored as given, including zero or negative sizes.
        /// </summary>
        public double FontSize
        {
            get { return this.m_FontSize; }
            set { this.m_FontSize = value; }
        }
        #endregion

        #region Internal Properties

        internal PDFFontBase Font
        {
            get { return this.m_Font; }
            set { this.m_Font = value; }
        }
        #endregion
        #region Fields

        private string m_DefaultStringAppearance;
        private string m_FontLabel;
        private double m_FontSize;
        private PDFFontBase m_Font;

        #endregion
    }
}
