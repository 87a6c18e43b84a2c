/*
 * Extension methods on the IPoco repository for making, fetching and searching data blocks.
 * Creation builds an instance of the given type by reflection, gives it an ID and a default name,
 * may tag it as temporary, and adds it to the repository. The lookups return a stored block only
 * when its runtime type fits the requested one, and otherwise can create one under the requested
 * ID. Temporary blocks, reverse-reference queries and text search use the global CE.Data store
 * rather than the repo argument. Search turns each block into a JObject with the shared Json
 * serializer and walks it recursively, matching string values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.App;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Core.Tags;
using ContentEngine.JsonNetHelpers;
using Newtonsoft.Json.Linq;

namespace ContentEngine.Core
{
	public static class UnityRepoExtensions
	{
		#region Get/Create DataBlock

		/// <summary>
		/// t needs a public parameterless constructor and must implement IPoco, or CreateInstance
		/// or the cast throws. The default name is "New " plus the type name, so a type named
		/// Weapon gives "New Weapon".
		/// </summary>
		public static IPoco CreatePoco(this IRepo<IPoco, Guid> repo, Type t, Guid targetID, bool temp, bool local)
		{
			var poco = (IPoco) Activator.CreateInstance(t);
			poco.UID = targetID;
			poco.Name = "New " + t.Name;
			if (temp) poco.AddSysTags(new[] { Tag.sys_temporary });
			repo.Add(poco);
			return poco;
		}

		/// <summary>
		/// This resolves to the Type, bool, bool overload below, so the block gets a fresh random
		/// ID and no temporary tag.
		/// </summary>
		public static IPoco CreatePoco(this IRepo<IPoco, Guid> repo, Type t)
		{
			return CreatePoco(repo, t, false, false);
		}

		public static IPoco CreatePoco(this IRepo<IPoco, Guid> repo, Type t, bool temp, bool local)
		{
			return CreatePoco(repo, t, Guid.NewGuid(), temp, local);
		}

		public static T GetDataBlock<T>(this IRepo<IPoco, Guid> repo, Guid dataBlockId) where T : class, IPoco { return GetDataBlock<T>(repo, dataBlockId, false); }

		public static T GetDataBlock<T>(this IRepo<IPoco, Guid> repo, Guid dataBlockId, bool createIfDoesntExist) where T : class, IPoco { return (T) GetDataBlock(repo, typeof(T), dataBlockId, createIfDoesntExist); }

		/// <summary>
		/// A block stored under the ID but of an unrelated type yields null and is never replaced,
		/// even with createIfDoesntExist. Only a missing ID leads to creation, and the new block
		/// reuses dataBlockId.
		/// </summary>
		public static IPoco GetDataBlock(this IRepo<IPoco, Guid> repo, Type t, Guid dataBlockId, bool createIfDoesntExist)
		{
			var dataBlock = repo.Get<IPoco>(dataBlockId);
			if (dataBlock != null) return dataBlock != null && t.IsAssignableFrom(dataBlock.GetType()) ? dataBlock : null;
			return createIfDoesntExist ? repo.CreatePoco(t, dataBlockId, false, false) : null;
		}

		public static T GetLocalDataBlock<T>(this IRepo<IPoco, Guid> repo, Guid dataBlockId) where T : class, IPoco { return GetLocalDataBlock<T>(repo, dataBlockId, false); }

		public static T GetLocalDataBlock<T>(this IRepo<IPoco, Guid> repo, Guid dataBlockId, bool createIfDoesntExist) where T : class, IPoco { return (T) GetLocalDataBlock(repo, typeof(T), dataBlockId, createIfDoesntExist); }

		/// <summary>
		/// This differs from GetDataBlock only in the local flag passed to CreatePoco when a block
		/// is created.
		/// </summary>
		public static IPoco GetLocalDataBlock(this IRepo<IPoco, Guid> repo, Type t, Guid dataBlockId, bool createIfDoesntExist)
		{
			var dataBlock = repo.Get<IPoco>(dataBlockId);
			if (dataBlock != null) return dataBlock != null && t.IsAssignableFrom(dataBlock.GetType()) ? dataBlock : null;
			// As in GetDataBlock, the new block reuses the requested ID, so a later lookup finds it.
			return createIfDoesntExist ? repo.CreatePoco(t, dataBlockId, false, true) : null;
		}

		/// <summary>
		/// Unlike CreatePoco, this keeps the type's default name and adds the block to CE.Data
		/// rather than the repo argument. Each call makes a new block with a fresh GUID.
		/// </summary>
		public static IPoco GetTemporaryDataBlock(this IRepo<IPoco, Guid> repo, Type pocoType)
		{
			var block = (IPoco) Activator.CreateInstance(pocoType);
			block.UID = Guid.NewGuid();

			// add temp tag
			if (block != null) {
				// The tag is added only when it is absent, so a type whose constructor already
				// sets it does not get it twice.
				if (block.SysTags == null || !block.SysTags.Contains(Tag.sys_temporary)) block.AddSysTags(new[] { Tag.sys_temporary });
			}

			CE.Data.Add(block);
			return block;
		}

		public static T GetTemporaryDataBlock<T>(this IRepo<IPoco, Guid> repo) where T : class, IPoco, new() { return (T) repo.GetTemporaryDataBlock(typeof(T)); }

		#endregion

		public static T GetAsset<T>(this IRepo<IPoco, Guid> repo, Guid assetId, bool local) where T : Asset, new() { return GetAsset<T>(repo, assetId, local, false); }

		/// <summary>
		/// The local flag picks the local or shared lookup. Both return null when the ID holds a
		/// block that is not a T.
		/// </summary>
		public static T GetAsset<T>(this IRepo<IPoco, Guid> repo, Guid assetId, bool local, bool createIfDoesntExist) where T : Asset, new()
		{
			return local
				? repo.GetLocalDataBlock<T>(assetId, createIfDoesntExist)
				: repo.GetDataBlock<T>(assetId, createIfDoesntExist);
		}

		/// <summary>
		/// The ID is looked up as an Asset first and then filtered by t, so a stored Asset of
		/// another subtype returns null.
		/// </summary>
		public static Asset GetAsset(this IRepo<IPoco, Guid> repo, Type t, Guid dataBlockId, bool createIfDoesntExist)
		{
			var dataBlock = repo.GetDataBlock<Asset>(dataBlockId, createIfDoesntExist);
			return dataBlock != null && t.IsAssignableFrom(dataBlock.GetType()) ? dataBlock : null;
		}

		/// <summary>
		/// This scans every block in CE.Data and keeps those whose ReferencesPoco reports poco.
		/// Distinct drops repeated entries.
		/// </summary>
		public static IList<IPoco> GetBlocksReferencingPoco(this IRepo<IPoco, Guid> repo, IPoco poco)
		{
			return CE.Data.GetAll()
				.Where(p => p.ReferencesPoco(poco))
				.Distinct()
				.ToArray();
		}

		/// <summary>
		/// Results keep CE.Data order. A null specificPropertyName lets any string property match.
		/// ignoreRootProperties skips strings directly on the block's top level but still searches
		/// nested objects and arrays. Every block is serialized afresh on each call.
		/// </summary>
		public static List<IPoco> SearchBlocks(this IRepo<IPoco, Guid> repo, string stringToSearchFor, string specificPropertyName, bool allowPartialMatch, bool ignoreRootProperties, bool caseSensitive)
		{
			var results = new List<IPoco>();
			var blocks = CE.Data.GetAllOfType<IPoco>();
			for (var i = 0; i < blocks.Count; i++) {
				var block = blocks[i];
				var json = JObject.FromObject(block, Json.Serializer);
				if (SearchBlock(json, stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, caseSensitive)) results.Add(block);
			}

			return results;
		}

		/// <summary>
		/// A JObject is used as is. Any other non-null value goes through ToString and
		/// JObject.Parse, so it must be JSON object text or Parse throws. Null gives false.
		/// </summary>
		static bool SearchBlock(object jsonStringOrPOCO, string stringToSearchFor, string specificPropertyName, bool allowPartialMatch, bool ignoreRootProperties, bool caseSensitive)
		{
			if (jsonStringOrPOCO != null) {
				JObject obj = jsonStringOrPOCO is JObject
					? (JObject) jsonStringOrPOCO
					: JObject.Parse(jsonStringOrPOCO.ToString());
				// isRoot true marks the block's own properties, so ignoreRootProperties can tell
				// them apart from nested ones.
				return SearchJObject(obj, stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, true, caseSensitive);
			}

			return false;
		}

		static bool SearchJObject(JObject obj, string stringToSearchFor, string specificPropertyName, bool allowPartialMatch, bool ignoreRootProperties, bool isRoot, bool caseSensitive)
		{
			foreach (var prop in obj.Properties()) {
				if (SearchJProperty(prop, stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, isRoot, caseSensitive)) return true;
			}
			return false;
		}

		static bool SearchJProperty(JProperty prop, string stringToSearchFor, string specificPropertyName, bool allowPartialMatch, bool ignoreRootProperties, bool isRoot, bool caseSensitive)
		{
			if (prop.Value != null) {
				// The underscore rule applies only to strings, so an underscore-named property
				// holding an object or array is still searched.
				if (prop.Value.Type == JTokenType.String && !prop.Name.StartsWith("_")) {
					// Is String

					if (specificPropertyName == null || specificPropertyName == prop.Name) {
						var propertyValue = prop.Value.ToString();

						if (!ignoreRootProperties || !isRoot) {
							if (SearchStringCompare(stringToSearchFor, propertyValue, caseSensitive, allowPartialMatch)) return true;
						}
					}
				} else if (prop.Value.Type == JTokenType.Object) //nested
				{
					// This returns straight away: a match in the nested object ends the search,
					// and no match lets the caller's loop go on to the next sibling property.
					return SearchJObject((JObject) prop.Value, stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, false, caseSensitive);
				} else if (prop.Value.Type == JTokenType.Array) //nested
				{
					// Array elements are matched against the array's own property name, so with
					// specificPropertyName "tags" the strings inside a "tags" array are compared.
					return SearchJArray((JArray) prop.Value, prop.Name, stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, false, caseSensitive);
				}
			}

			return false;
		}

		/// <summary>
		/// Strings in nested arrays inherit arrayProperty from the outermost array, while objects
		/// inside arrays use their own property names. Numbers, booleans and other token types are
		/// never compared.
		/// </summary>
		static bool SearchJArray(JArray arr, string arrayProperty, string stringToSearchFor, string specificPropertyName, bool allowPartialMatch, bool ignoreRootProperties, bool isRoot, bool caseSensitive)
		{
			for (var i = 0; i < arr.Count; i++) {
				JToken item = arr[i];

				if (item.Type == JTokenType.String) {
					if (specificPropertyName == null || specificPropertyName == arrayProperty) {
						var propertyValue = item.ToString();

						if (!ignoreRootProperties || !isRoot) {
							if (SearchStringCompare(stringToSearchFor, propertyValue, caseSensitive, allowPartialMatch)) return true;
						}
					}
				} else if (item.Type == JTokenType.Array) //nested
				{
					if (SearchJArray((JArray) arr[i], arrayProperty, stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, false, caseSensitive)) return true;
				} else if (item.Type == JTokenType.Object) //nested
				{
					if (SearchJObject((JObject) arr[i], stringToSearchFor, specificPropertyName, allowPartialMatch, ignoreRootProperties, false, caseSensitive)) return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Both modes use the current culture. Example: searching "word" in "Sword" finds index 1,
		/// so a partial match succeeds. An exact comparison of "sword" with "Sword" succeeds only
		/// when caseSensitive is false.
		/// </summary>
		static bool SearchStringCompare(string stringToSearchFor, string stringToSearchIn, bool caseSensitive, bool allowPartialMatch)
		{
			var resultIs = false;
			if (allowPartialMatch) {
				// A partial match tests whether the search text occurs anywhere in the value.
				// caseSensitive chooses between current-culture case-sensitive and case-insensitive
				// comparison.
				var r = stringToSearchIn.IndexOf(stringToSearchFor, caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
				if (r >= 0) resultIs = true;
			} else {
				var result = string.Compare(stringToSearchIn, stringToSearchFor, caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
				resultIs = result == 0;
			}

			return resultIs;
		}
	}
}
