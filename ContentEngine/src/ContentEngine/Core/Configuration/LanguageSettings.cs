/*
 * Stores the list of languages as one repository record found by the TAG system tag. The record is
 * created on first access with English ("en") as its only entry, and Default is the first entry in
 * the list.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Tags;
using ContentEngine.Core.Assets;
using ContentEngine.Core.References;
using System.Linq;
using Newtonsoft.Json;

namespace ContentEngine.Core.Configuration
{
    public class Language
    {
    	public string Name;
    	public string Code;
        public ScalarReference<ImageAsset> LanguageIcon;
    }

    public class LanguageSettings : IPoco
    {
        public const string TAG = "@@LanguageSettings";
        public List<Language> Languages;

        /// <summary>
        /// If several records carry the tag, the first one returned wins; a newly made record is
        /// added to the repository before it is returned.
        /// </summary>
        public static LanguageSettings Get(IRepo<IPoco, Guid> repo)
        {
            var existing = repo.GetAllWithTag<LanguageSettings>(TAG).FirstOrDefault();
            if (existing == null)
            {
                existing = new LanguageSettings { UID = Guid.NewGuid(), Name = "Language Settings" };
                existing.AddSysTags(TAG, "sys_internal","sys_configuration");
                existing.Languages = new List<Language>();
                existing.Languages.Add(new Language { Name = "English", Code = "en" });
                repo.Add(existing);
            }

            return existing;
        }

        /// <summary>
        /// Kept out of the JSON, so the default is derived from list order on every read;
        /// reordering Languages changes it, and an empty or null list gives null.
        /// </summary>
        [JsonIgnoreAttribute]
        public Language Default
        {
            get { return (Languages != null && Languages.Count > 0) ? Languages[0] : null; }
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
