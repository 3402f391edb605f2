/*
 * Records how each kind of form element is drawn when ink is rendered: constrained text, freeform,
 * checkbox, region and page each get their own mode. Callers either set every mode themselves or
 * pick a whole preset through a RenderType.
 */
using System;

namespace TalroVel.MiForms
{
    [Serializable]
    public class RenderSettings
    {
        public CTextRenderType CTextRenderType;
        public FreeformRenderType FreeformRenderType;
        public CheckboxRenderType CheckboxRenderType;
        public RegionRenderType RegionRenderType;
        public PageRenderType PageRenderType;

        /// <summary>
        /// fill out how ink is to be rendered
        /// </summary>
        public RenderSettings(CTextRenderType nCTextRenderType, FreeformRenderType nFreeformRenderType,
            CheckboxRenderType nCheckboxRenderType, PageRenderType nPageRenderType)
        {
            this.CTextRenderType = nCTextRenderType;
            this.FreeformRenderType = nFreeformRenderType;
            this.CheckboxRenderType = nCheckboxRenderType;
            // With this overload regions are never drawn; use the five-argument overload to choose
            // a region mode.
            this.RegionRenderType = RegionRenderType.DoNotRender;
            this.PageRenderType = nPageRenderType;
        }

        /// <summary>
        /// fill out how ink is to be rendered
        /// </summary>
        public RenderSettings(CTextRenderType nCTextRenderType, FreeformRenderType nFreeformRenderType,
            CheckboxRenderType nCheckboxRenderType, RegionRenderType nRegionRenderType, PageRenderType nPageRenderType)
        {
            this.CTextRenderType = nCTextRenderType;
            this.FreeformRenderType = nFreeformRenderType;
            this.CheckboxRenderType = nCheckboxRenderType;
            this.RegionRenderType = nRegionRenderType;
            this.PageRenderType = nPageRenderType;
        }

        /// <summary>
        /// Leaves every field at its enum's zero value.
        /// </summary>
        internal RenderSettings()
        {
        }

        public RenderSettings(RenderType nRenderType)
        {
            // A RenderType other than the three cases below sets no field, so every mode keeps its
            // zero value.
            switch (nRenderType)
            {
                // The presets differ only in the constrained-text and checkbox modes; freeform and
                // page are always Ink, and regions are never drawn.
                case RenderType.FieldValues:
                    this.CTextRenderType = CTextRenderType.FieldValues;
                    this.FreeformRenderType = FreeformRenderType.Ink;
                    this.CheckboxRenderType = CheckboxRenderType.SymbolAndCleanInk;
                    this.RegionRenderType = RegionRenderType.DoNotRender;
                    this.PageRenderType = PageRenderType.Ink;
                    break;
                case RenderType.CleanInk:
                    this.CTextRenderType = CTextRenderType.CleanInk;
                    this.FreeformRenderType = FreeformRenderType.Ink;
                    this.CheckboxRenderType = CheckboxRenderType.CleanInk;
                    this.RegionRenderType = RegionRenderType.DoNotRender;
                    this.PageRenderType = PageRenderType.Ink;
                    break;
                case RenderType.AllInk:
                    this.CTextRenderType = CTextRenderType.AllInk;
                    this.FreeformRenderType = FreeformRenderType.Ink;
                    this.CheckboxRenderType = CheckboxRenderType.AllInk;
                    this.RegionRenderType = RegionRenderType.DoNotRender;
                    this.PageRenderType = PageRenderType.Ink;
                    break;
            }
        }
    }
}
