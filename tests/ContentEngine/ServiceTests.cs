/*
 * Exercises the engine's services over a fresh TestEngine: per-language asset values, translations
 * and the default current language; the choice among tagged versions of one content id; registered
 * validators and the standalone ValidationRules checks; and the JSON helpers that compare tokens
 * and copy values into pocos. Tests that change static state, such as ContextFlags or the
 * Validators list, put it back in a finally block so other tests see the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ContentEngine.App;
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Configuration;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Core.References;
using ContentEngine.Core.Validation;
using ContentEngine.JsonNetHelpers;
using ContentEngine.Services.Contextualization;
using ContentEngine.Services.Events;
using ContentEngine.Services.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.ContentEngine
{
    public class ServiceTests
    {
        [Fact]
        public void Localization_ValuesPerLanguageTranslationsAndCurrentLanguage()
        {
            using var e = new TestEngine();
            CE.CurrentLang = null;
            var settings = LanguageSettings.Get(e.Repo);
            // With CurrentLang cleared, reading it falls back to the first configured language,
            // which is "en" until "de" is put at the front below.
            Assert.Equal("en", CE.CurrentLang);
            settings.Languages.Insert(0, new Language { Name = "Deutsch", Code = "de" });
            e.Repo.Update(settings);
            var title = new TextAsset();
            // The value is set once directly and once through ILocalizableAsset's indexer; the
            // restart below shows both land in the same per-language storage.
            title["en"] = "Hello";
            ((ILocalizableAsset)title)["de"] = "Hallo";
            e.Repo.Add(title);
            LocalizationHelpers.SetTranslation(e.Repo, "Start", "de", "Los");
            LocalizationHelpers.SetTranslation(e.Repo, "EventTypes.PocoAdded", "de", "neu");

            e.Restart();
            CE.CurrentLang = null;
            // Reading after clearing again picks up "de", the first entry of the settings saved
            // before the restart.
            Assert.Equal("de", CE.CurrentLang);
            // GetValue with no language follows CurrentLang, here "de".
            Assert.Equal("Hallo", e.Repo.Get<TextAsset>(title.UID).GetValue());
            Assert.Equal("Hello", ScalarReference<TextAsset>.Set(title.UID).GetValue("en"));
            Assert.Null(title["fr"]);
            Assert.Equal("Los", "Start".Localize(e.Repo, "de"));
            // A key with no translation for the language gives null, not the key itself.
            Assert.Null("Start".Localize(e.Repo, "en"));
            // Event type names translate through their "EventTypes." key.
            Assert.Equal("neu", DataEvents.EventTypes.PocoAdded.Localize(e.Repo, "de"));
            // LanguageSettings.Get, before and after the restart, found the saved record rather
            // than adding another.
            Assert.Single(e.Repo.GetAllOfType<LanguageSettings>());
        }

        [Fact]
        public void Contextualization_PicksTheVersionThatBestFitsTheContextTags()
        {
            using var e = new TestEngine();
            var languages = new TagGroup { TagsInGroup = new List<string> { "en", "fr" } };
            var regions = new TagGroup { TagsInGroup = new List<string> { "us", "eu" } };
            e.Repo.Add(languages);
            e.Repo.Add(regions);
            ContextualizationSettings.Get(e.Repo).TagGroups.AddRange(new[] { ScalarReference<TagGroup>.Set(languages), ScalarReference<TagGroup>.Set(regions) });
            var cid = Guid.NewGuid();
            Func<string[], TextAsset> version = tags => new TextAsset { UID = cid, SysTags = tags.ToList() };
            TextAsset enUs = version(new[] { "en", "us" }), fr = version(new[] { "fr" }), frEu = version(new[] { "fr", "eu" }), enFr = version(new[] { "en", "fr" });
            // All five versions share one content id, the last with no tags at all, so the choice
            // rests on tags alone.
            var versions = new List<IPoco> { enUs, fr, frEu, enFr, new TextAsset { UID = cid, SysTags = null } };
            // ContextFlags is static, so its value is saved here and restored in finally.
            var flags = ContextualizationService.ContextFlags;
            try
            {
                ContextualizationService.ContextFlags = new List<string> { "fr", "eu" };
                Assert.Same(frEu, ContextualizationService.GetContextualized<TextAsset>(e.Repo, versions, cid));
                // With fr and us, the plain fr version is expected: frEu carries eu, the other
                // region tag, and enUs carries en, the other language.
                ContextualizationService.ContextFlags = new List<string> { "fr", "us" };
                Assert.Same(fr, ContextualizationService.GetContextualized<TextAsset>(e.Repo, versions, cid));
                ContextualizationService.ContextFlags = new List<string> { "en" };
                // There is one result per content id; with only en in context, enUs is expected
                // over enFr, which also carries fr.
                Assert.Same(enUs, Assert.Single(ContextualizationService.GetAllContextualizedOfType<TextAsset>(e.Repo, versions)));
                // The expected list holds both of enFr's tags, each from the languages group.
                Assert.Equal(new[] { "en", "fr" }, enFr.GetAllRegionTags(e.Repo));
            }
            finally
            {
                ContextualizationService.ContextFlags = flags;
            }
        }

        class TitleValidator : IPocoValidator
        {
            public bool CanValidate(IPoco poco) => poco is TextAsset;

            /// <summary>
            /// A pass yields null rather than an empty list; a failure is one issue on the Title
            /// field.
            /// </summary>
            public IList<ValidationIssue> Validate(IRepo<IPoco, Guid> repo, IPoco poco, string lang) =>
                ValidationRules.TextMinLength(((TextAsset)poco)[lang], 1) == ValidationRules.PASSED ? null :
                new List<ValidationIssue> { new ValidationIssue { FieldName = "Title", Message = "needed" } };
        }

        [Fact]
        public void Validation_RunsTheValidatorsHandedIn()
        {
            using var e = new TestEngine();
            var validator = new TitleValidator();
            Validators.Add(validator);
            // The validator is added twice, yet one issue is expected below, so a repeated
            // validator doesn't double its issues.
            Validators.Add(validator);
            try
            {
                var empty = new TextAsset();
                // An empty string fails TextMinLength with a minimum of 1.
                empty["en"] = "";
                Assert.Equal("Title", Assert.Single(empty.Validate(e.Repo, "en")).FieldName);
                // No validator accepts a TagGroup, and the result is null rather than empty.
                Assert.Null(new TagGroup().Validate(e.Repo, "en"));
            }
            finally
            {
                Validators.Remove(validator);
            }
        }

        [Fact]
        public void Validation_RulesCheckValuesListsAndQueryResults()
        {
            using var e = new TestEngine();
            var role = new AssetRole();
            e.Repo.Add(role);
            var longTitle = new TextAsset { Roles = CollectionReference<AssetRole>.Set(new List<AssetRole> { role }) };
            longTitle["en"] = "much too long";
            e.Repo.Add(longTitle);
            var titles = CollectionReference<TextAsset>.Set(new List<TextAsset> { longTitle });

            Assert.Equal(ValidationRules.ISSUE_NOT_FOUND, ValidationRules.Required(null));
            // An empty reference counts as not found, just like null.
            Assert.Equal(ValidationRules.ISSUE_NOT_FOUND, ValidationRules.Required(new CollectionReference<TextAsset>()));
            Assert.Equal(ValidationRules.PASSED, ValidationRules.Required(titles));
            // Each text in the referenced assets is checked; "much too long" has 13 characters,
            // over the limit of 5.
            Assert.Equal(ValidationRules.ISSUE_TEXT_TOO_LONG, ValidationRules.TextMaxLength(titles, 5));
            Assert.Equal(ValidationRules.ISSUE_TEXT_TOO_SHORT, ValidationRules.TextMinLength("ab", 3));
            Assert.Equal(ValidationRules.PASSED, ValidationRules.TextMatchesRegex("guide@museum.org", ValidationRules.REGEX_EMAIL, RegexOptions.None));
            // The asset itself can be passed; its text is neither empty nor an email address.
            Assert.Equal(ValidationRules.ISSUE_TEXT_DOESNT_MATCH_REGEX, ValidationRules.TextMatchesRegex(longTitle, ValidationRules.REGEX_EMPTY_OR_EMAIL, RegexOptions.None));
            Assert.Equal(ValidationRules.ISSUE_LIST_TOO_SHORT, ValidationRules.ListMinCount(new List<int> { 1 }, 2));
            Assert.Equal(ValidationRules.ISSUE_LIST_TOO_LONG, ValidationRules.ListMaxCount(new[] { 1, 2 }, 1));
            Assert.Equal(ValidationRules.PASSED, ValidationRules.AssetHasRole(titles, role));
            // One asset without the role is enough to fail the whole list.
            Assert.Equal(ValidationRules.ISSUE_ASSET_NEEDS_ROLE, ValidationRules.AssetHasRole(new List<Asset> { longTitle, new TextAsset() }, role));
            // A query whose Results is null makes every rule report not found.
            var none = new NoResults();
            Assert.All(new Func<int>[] { () => ValidationRules.TextMaxLength(none, 5), () => ValidationRules.TextMinLength(none, 1), () => ValidationRules.TextMatchesRegex(none, ".", RegexOptions.None),
                () => ValidationRules.ListMinCount(none, 1), () => ValidationRules.ListMaxCount(none, 1), () => ValidationRules.AssetHasRole(none, role) }, rule => Assert.Equal(ValidationRules.ISSUE_NOT_FOUND, rule()));
        }

        class NoResults : IQuery
        {
            public IList<IPoco> Results => null;
            public bool ShouldPocoBeInResults(IPoco candidate) => false;
        }

        [Fact]
        public void Json_ComparesTokensAndCopiesIntoPocos()
        {
            // Property order doesn't matter: equal objects compare as 0.
            Assert.Equal(0, JToken.Parse("{\"a\":[1,2],\"b\":\"x\"}").Compare(JToken.Parse("{\"b\":\"x\",\"a\":[1,2]}")));
            Assert.True(JToken.Parse("[1,2]").Compare(JToken.Parse("[1,3]")) < 0);
            // An array that is a prefix of another sorts first.
            Assert.True(JToken.Parse("[1,2]").Compare(JToken.Parse("[1,2,0]")) < 0);
            Assert.True(JToken.Parse("{\"a\":1}").Compare(JToken.Parse("{\"a\":1,\"b\":1}")) < 0);
            // A plain value sorts before an array.
            Assert.True(new JValue(5).Compare(new JArray()) < 0);
            Assert.True(new JConstructor("Date", 1).Compare(new JConstructor("Date", 2)) < 0);
            // A raw token can't be compared and throws.
            Assert.Throws<InvalidOperationException>(() => new JRaw("1").Compare(new JValue(1)));

            var id = Guid.NewGuid();
            var group = new TagGroup { UID = id, Name = "old", Owner = "me", SysTags = new List<string> { "sys_local", "x" } };
            // Copying from JSON keeps UID, Owner and SysTags and takes Name and TagsInGroup, as
            // the next assertion checks.
            group.CopyFrom("{\"UID\":\"" + Guid.NewGuid() + "\",\"Name\":\"new\",\"Owner\":\"you\",\"TagsInGroup\":[\"a\"],\"SysTags\":[\"y\"]}");
            Assert.Equal(new object[] { id, "new", "me", "a", "sys_local,x" }, new object[] { group.UID, group.Name, group.Owner, group.TagsInGroup.Single(), string.Join(",", group.SysTags) });
            // With true, SysTags are copied too, but the "sys_local" tag survives, placed after
            // the copied "y", while "x" is dropped.
            group.CopyFrom(JObject.Parse("{\"SysTags\":[\"y\"]}"), true);
            Assert.Equal(new[] { "y", "sys_local" }, group.SysTags);
            group.CopyFrom(new TagGroup { Name = "from poco" });
            Assert.Equal("from poco", group.Name);
        }
    }
}
