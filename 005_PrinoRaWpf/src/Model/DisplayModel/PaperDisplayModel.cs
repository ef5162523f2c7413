/*
 * Wraps a paper entry for display and names it in millimetres or inches.
 */
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using System;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class PaperDisplayModel : BindableBase
    {
        private readonly Func<DisplayUnit> _unit;

        internal Paper Value { get; }

        public PaperDisplayModel(Paper paper, Func<DisplayUnit> unit)
        {
            Value = paper;
            _unit = unit;
        }

        public string MmName => Value.MmName;
        public string InchName => Value.InchName;

        public override string ToString()
        {
            // The unit delegate is read on each call, so the text follows a unit change without
            // rebuilding the model.
            return (_unit() == DisplayUnit.Mm) ? MmName : InchName;
        }
    }

}
