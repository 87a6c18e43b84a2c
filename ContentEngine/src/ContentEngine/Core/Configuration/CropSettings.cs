/*
 * A stored configuration record holding CropVariantAction values keyed by string, next to the
 * standard IPoco identity, tag, authorship and timestamp properties.
 */
using System;
using ContentEngine.Core.Interfaces;
using System.Collections.Generic;
using Newtonsoft.Json;
using ContentEngine.Core.Assets.Processing;

namespace ContentEngine.Core.Configuration
{
    public class CropSettings : IPoco
    {

        public Dictionary<string, CropVariantAction> UserCrops;


		public virtual Guid UID {get;set;}
		public virtual List<string> ContentTags {get;set;}
		public virtual DateTime CreateDate {get;set;}
		public virtual string CreatedBy {get;set;}
		public virtual DateTime LastUpDate {get;set;}
		public virtual string Name {get;set;}
		public virtual string Owner {get;set;}
		public virtual List<string> SysTags {get;set;}
		public virtual string UpdatedBy {get;set;}
    }
}
