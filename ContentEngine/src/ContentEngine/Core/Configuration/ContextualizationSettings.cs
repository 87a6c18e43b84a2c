/*
 * A configuration record holding tag group references, kept in the repository as one item marked
 * with the TAG system tag. Get returns the first tagged item and, when none exists, creates one
 * with a fresh UID, the system tags and an empty TagGroups list, and adds it to the repository.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Tags;
using ContentEngine.Core.References;
using System.Linq;

namespace ContentEngine.Core.Configuration
{
    public class ContextualizationSettings : IPoco
    {
        public const string TAG = "@@ContextualizationSettings";
        public List<ScalarReference<TagGroup>> TagGroups;

        public static ContextualizationSettings Get(IRepo<IPoco, Guid> repo)
        {
            var existing = repo.GetAllWithTag<ContextualizationSettings>(TAG).FirstOrDefault();
            if (existing == null)
            {
                existing = new ContextualizationSettings { UID = Guid.NewGuid(), Name = "Contextualization Settings" };
                existing.AddSysTags(TAG, "sys_internal","sys_configuration");
                existing.TagGroups = new List<ScalarReference<TagGroup>>();
                repo.Add(existing);
            }

            return existing;
        }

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
