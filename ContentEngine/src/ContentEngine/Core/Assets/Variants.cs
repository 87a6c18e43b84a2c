/*
 * A Variant is an IPoco record holding a list of VariantAction parameter objects. VariantAction is
 * an empty base that the processing action classes derive from. VariantCommand is the abstract
 * operation contract: it takes a source stream plus one action's parameters and returns a result
 * stream.
 */
using ContentEngine.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Assets
{
    public class Variant : IPoco
    {
        public virtual Guid UID { get; set; }
        public virtual List<string> ContentTags { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual string CreatedBy { get; set; }
        public virtual DateTime LastUpDate { get; set; }
        public virtual string Name { get; set; }
        public virtual string Owner { get; set; }
        public virtual List<string> SysTags { get; set; }
        public virtual string UpdatedBy { get; set; }

        public List<VariantAction> Actions { get; set; }
    }

    public abstract class VariantAction
    {

    }

    /// <summary>
    /// Represents an operation that can be applied to a stream
    /// </summary>
    public abstract class VariantCommand
    {
        public abstract System.IO.Stream Execute(System.IO.Stream source, VariantAction args);
    }
}
