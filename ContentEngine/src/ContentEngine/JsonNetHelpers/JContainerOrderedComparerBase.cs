/*
 * Abstract comparer base for JContainer tokens; it declares no members of its own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ContentEngine.JsonNetHelpers
{
    abstract class JContainerOrderedComparerBase<TJToken> : JTokenComparerBase<TJToken> where TJToken : JContainer
    {
    }
}
