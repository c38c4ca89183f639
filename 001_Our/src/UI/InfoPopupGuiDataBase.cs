/*
 * Abstract popup view that fills shared widgets from a DataBase payload: header text, optional
 * description, highlight sprite and an optional highlighted label. Subclasses add their own data
 * class and widgets, call base.RebuildGUI first, and narrow CheckDataValidity to their data type.
 * When the payload carries a source Text, the highlighted label copies its text, rect, font
 * settings, color, material, and Outline and Shadow settings, so it renders like the label the
 * player tapped. Awake must run before RebuildGUI, since it resolves the widgets and ensures the
 * Outline and Shadow components exist.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public abstract class InfoPopupGuiDataBase : GuiDataComponentBase
    {
        private const string TAG = "InfoPopupGuiDataBase: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _HeaderLabelComponentID = "header_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _DescriptionLabelComponentID = "description_label";

        [SerializeField]
        [RequiredComponentID(typeof(Image), useChildIfNotFound: true)]
        protected string _HighlightImageComponentID = "highlight_image";

        /// <summary>
        /// Empty by default, which leaves _HighlightedLabel null and skips all highlight copying in
        /// RebuildGUI.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _HighlightedLabelComponentID = string.Empty;

        Text _HeaderLabel;

        Text _DescriptionLabel;

        private Image _HighlightImage;

        Text _HighlightedLabel;

        /// <summary>
        /// Created in Awake only when a highlighted label exists; RebuildGUI toggles it to match
        /// the source label's Outline.
        /// </summary>
        Outline _HighlightedLabelOutline;

        Shadow _HighlightedLabelShadow;

        /// <summary>
        /// Payload shared by all popups; each popup type derives its own data class from this one.
        /// </summary>
        [Serializable]
        public abstract class DataBase
        {
            public Sprite _HighlightedSprite;

            /// <summary>
            /// Runtime only: set by the button just before opening and never saved with the asset.
            /// </summary>
            [NonSerialized]
            public Text _HighlightText;

            public LocalisedString _Header;
            public LocalisedString _Description;
        }

        /// <summary>
        /// The description and highlighted label are optional and are skipped when their IDs are
        /// empty; the header and highlight image are always resolved.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _HeaderLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HeaderLabelComponentID);

            if (!_DescriptionLabelComponentID.IsEmptyOrNull())
            {
                _DescriptionLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DescriptionLabelComponentID);
            }

            _HighlightImage = NewComponentsWithID.GetRegisteredComponent<Image>(_HighlightImageComponentID);

            if (!_HighlightedLabelComponentID.IsEmptyOrNull())
            {
                _HighlightedLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HighlightedLabelComponentID);
            }
        }

        /// <summary>
        /// IsSubclassOf is false for DataBase itself, so any concrete subclass payload passes here;
        /// derived popups override this with narrower checks.
        /// </summary>
        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType().IsSubclassOf(typeof(DataBase)));
        }

        protected override void RebuildGUI()
        {
            DataBase dataBase = (Data as DataBase);

            _HighlightImage.sprite = dataBase._HighlightedSprite;
            _HeaderLabel.text = dataBase._Header;

            if (_DescriptionLabel != null)
            {
                _DescriptionLabel.text = dataBase._Description;
            }

            if (_HighlightedLabel != null)
            {
                // Without a source Text, the label is cleared instead of keeping text from the
                // previous opening.
                if (dataBase != null && dataBase._HighlightText != null)
                {
                    _HighlightedLabel.text = dataBase._HighlightText.text;

                    // The label's RectTransform is passed through MirrorTransform with the source
                    // label's RectTransform before the font and style fields are copied.
                    _HighlightedLabel.rectTransform.MirrorTransform(dataBase._HighlightText.rectTransform);

                    _HighlightedLabel.font = dataBase._HighlightText.font;
                    _HighlightedLabel.fontStyle = dataBase._HighlightText.fontStyle;
                    _HighlightedLabel.fontSize = dataBase._HighlightText.fontSize;
                    _HighlightedLabel.lineSpacing = dataBase._HighlightText.lineSpacing;
                    _HighlightedLabel.supportRichText = dataBase._HighlightText.supportRichText;
                    _HighlightedLabel.alignment = dataBase._HighlightText.alignment;
                    _HighlightedLabel.horizontalOverflow = dataBase._HighlightText.horizontalOverflow;
                    _HighlightedLabel.verticalOverflow = dataBase._HighlightText.verticalOverflow;
                    _HighlightedLabel.resizeTextForBestFit = dataBase._HighlightText.resizeTextForBestFit;
                    _HighlightedLabel.resizeTextMinSize = dataBase._HighlightText.resizeTextMinSize;
                    _HighlightedLabel.resizeTextMaxSize = dataBase._HighlightText.resizeTextMaxSize;

                    _HighlightedLabel.color = dataBase._HighlightText.color;
                    _HighlightedLabel.material = dataBase._HighlightText.material;

                    var outline = dataBase._HighlightText.GetComponent<Outline>();
                    // The effect is enabled only if the source has an enabled Outline; its
                    // settings are copied only in that case, so a disabled effect keeps whatever
                    // values it had.
                    _HighlightedLabelOutline.enabled = (outline != null && outline.enabled);

                    if (_HighlightedLabelOutline.enabled)
                    {
                        _HighlightedLabelOutline.effectColor = outline.effectColor;
                        _HighlightedLabelOutline.effectDistance = outline.effectDistance;
                        _HighlightedLabelOutline.useGraphicAlpha = outline.useGraphicAlpha;
                    }

                    var shadow = dataBase._HighlightText.GetComponent<Shadow>();
                    _HighlightedLabelShadow.enabled = (shadow != null && shadow.enabled);

                    if (_HighlightedLabelShadow.enabled)
                    {
                        _HighlightedLabelShadow.effectColor = shadow.effectColor;
                        _HighlightedLabelShadow.effectDistance = shadow.effectDistance;
                        _HighlightedLabelShadow.useGraphicAlpha = shadow.useGraphicAlpha;
                    }
                }
                else
                {
                    _HighlightedLabel.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// GetOrAddComponent makes both effects exist whenever the label exists, so RebuildGUI can
        /// set their enabled flags without null checks.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();

            if (_HighlightedLabel != null)
            {
                _HighlightedLabelOutline = _HighlightedLabel.gameObject.GetOrAddComponent<Outline>();
                _HighlightedLabelShadow = _HighlightedLabel.gameObject.GetOrAddComponent<Shadow>();
            }
        }
    }
}
