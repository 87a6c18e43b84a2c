/*
 * Converts a small subset of HTML into TextMeshPro rich text by walking the input tag by tag. For
 * each tag it takes the text up to the next tag and emits the tag as is (sup, sub and any tag
 * containing color), its bold or italic equivalent (strong, em), or indent markup for lists, list
 * items and other elements. A stack of ListInfo entries tracks nesting and ordered-list numbering,
 * and listDepth sets indent widths. Text before the first tag and after the last tag is copied
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class RichTextConverter
{
    private const string bulletCharacter = "•";

    private static readonly List<string> passThroughTags = new List<string>() { "<sup>", "<sub>", "</sup>", "</sub>" };

    private static readonly Dictionary<string, string> htmlToRichTextMap = new Dictionary<string, string> {
        { "<strong>", "<b>" },
        { "<em>", "<i>" },
        { "</strong>", "</b>" },
        { "</em>", "</i>" }
    };

    public static string HTMLToTextMeshPro(string value)
    {
        StringBuilder sb = new StringBuilder();
        // Each list level indents by 5em: at depth 1 the list sits at 5em and its items at 10em,
        // and at depth 2 the list sits at 10em and its items at 15em.
        int indentWidth = 5;
        int listDepth = 0;
        // Without a single tag the input comes back unchanged, and any text before the first tag
        // is copied as is.
        int tagStartIndex = GetTagStartIndex(value, 0);
        if (tagStartIndex == -1)
        {
            return value;
        }
        else if (tagStartIndex > 0)
            sb.Append(value.Substring(0, tagStartIndex));
        List<ListInfo> lists = new List<ListInfo>();
        while (tagStartIndex >= 0)
        {
            // GetTagStartIndex only returns positions with a later '>', so this search always
            // finds one.
            int endTagIndex = value.IndexOf(">", tagStartIndex);
            // The tag being processed.
            string tag = value.Substring(tagStartIndex, endTagIndex + 1 - tagStartIndex);
            // The tag being processed without open/close brackets.
            string cleanTag = tag.Replace("<", string.Empty).Replace(">", string.Empty);
            int nextTagStartIndex = GetTagStartIndex(value, endTagIndex);
            string nextCleanTag = string.Empty;
            string contentInsideTag = string.Empty;
            // When no tag follows, contentInsideTag stays empty and the trailing text is appended
            // once at the end of the loop body instead.
            if (nextTagStartIndex > 0)
            {
                // The tag directly following that being processed without open/close brackets.
                nextCleanTag = value
                    .Substring(nextTagStartIndex, value.IndexOf(">", nextTagStartIndex) + 1 - nextTagStartIndex)
                    .Replace("<", string.Empty)
                    .Replace(">", string.Empty);
                contentInsideTag = value.Substring(endTagIndex + 1, nextTagStartIndex - endTagIndex - 1);
            }

            // These lookups lowercase the tag, so <EM> maps like <em>; the switch below compares
            // cleanTag as written, so <UL> falls to the default case.
            if (passThroughTags.Contains(tag.ToLower()))
            {
                sb.AppendFormat("{0}{1}", tag, contentInsideTag);
            }
            else if (htmlToRichTextMap.ContainsKey(tag.ToLower()))
            {
                sb.Append($"{htmlToRichTextMap[tag.ToLower()]}{contentInsideTag}");
            }
            else if (cleanTag.ToLower().Contains("color"))
            {
                // Any tag containing color, opening with its value or closing, is copied unchanged
                // along with the text after it.
                sb.AppendFormat("{0}{1}", tag, contentInsideTag);
            }
            else
            {

                switch (cleanTag)
                {
                    case "ul":
                        listDepth++;
                        // The depth is raised before the indent is computed, so a top-level list
                        // gets 5em.
                        sb.AppendFormat("<indent={0}em type=\"ul\">", listDepth * indentWidth);
                        lists.Add(new ListInfo(RichTextConverter.ListType.Unordered));
                        break;
                    case "ol":
                        listDepth++;
                        sb.AppendFormat("\n<indent={0}em type=\"ol\">", listDepth * indentWidth);
                        lists.Add(new ListInfo(RichTextConverter.ListType.Ordered));
                        break;
                    case "/ol":
                    case "/ul":
                        listDepth--;
                        sb.AppendLine($"</indent type=\"{cleanTag}\">");
                        sb.Append(contentInsideTag);
                        // Popping the closed list lets an enclosing ordered list continue its own
                        // numbering.
                        lists.RemoveAt(lists.Count - 1);
                        break;
                    case "li":
                        // The innermost list decides the marker; an <li> with no open list makes
                        // this index throw ArgumentOutOfRangeException.
                        ListInfo list = lists[lists.Count - 1];
                        if (list.ListType == RichTextConverter.ListType.Ordered)
                        {
                            // For <ol><li>A</li><li>B</li></ol> the items emit 1. and then 2.,
                            // each followed by a 10em indent at depth 1.
                            sb.AppendFormat("{0}.", list.OrderedDecorator);
                            list.Increment();
                        }
                        else
                        {
                            sb.Append(bulletCharacter);
                            
                        }
                        sb.AppendFormat("<indent={0}em type=\"li\">", (1 + listDepth) * indentWidth);
                        // Apply a new line if a list item was specified on a nested list on the first line.
                        if (nextCleanTag == "ul" || nextCleanTag == "ol")
                        {
                            sb.AppendLine(contentInsideTag);
                        }
                        else
                        {
                            sb.Append(contentInsideTag);
                        }
                       
                        break;
                    case "/li":
                        // No line break is added when the list closes right after, since the
                        // list's closing tag ends the line itself.
                        if (nextCleanTag == "/ul" || nextCleanTag == "/ol")
                        {
                            sb.Append("</indent type=\"/li\">");
                        }
                        else
                        {
                            sb.AppendLine("</indent type=\"/li\">");
                        }
                        break;
                    default:
                        // Any other opening tag becomes a near-zero indent labelled with its name:
                        // <p>Hi</p> yields <indent=0.01em type="p">Hi followed by a closing indent
                        // line for /p.
                        if (!tag.Contains("/"))
                        {
                            // If the current tag is not a list item,.
                            sb.AppendFormat("<indent=0.01em type=\"{0}\">", cleanTag);
                            // Append contents between tags to entertain nested tags.
                            if (nextTagStartIndex > 0)
                            {
                                sb.Append(value.Substring(tagStartIndex + tag.Length, nextTagStartIndex - (tagStartIndex + tag.Length)));
                            }
                        }
                        else
                        {
                            sb.AppendLine($"</indent type=\"{cleanTag}\">");
                            sb.Append(contentInsideTag);
                        }
                        break;
                }

            }

            // Searching from the '>' just handled finds the next tag; after the last one, the rest
            // of the input is copied once.
            tagStartIndex = GetTagStartIndex(value, endTagIndex);
            if (tagStartIndex == -1 && endTagIndex < value.Length)
            {
                sb.Append(value.Substring(endTagIndex + 1, value.Length - endTagIndex - 1));
            }

            
        }

        return sb.ToString();
    }

    private static int GetTagStartIndex(string value, int index)
    {
        // A '<' with no '>' after it is text, not the start of a tag.
        int tagStartIndex = value.IndexOf("<", index);
        return tagStartIndex >= 0 && value.IndexOf(">", tagStartIndex) >= 0 ? tagStartIndex : -1;
    }

    private enum ListType
    {
        Ordered,
        Unordered
    }

    /// <summary>
    /// Each list keeps its own counter starting at 1, so a nested ordered list restarts its
    /// numbering.
    /// </summary>
    private class ListInfo
    {
        public ListType ListType { get; set; }

        public int OrderedDecorator { get; private set; }

        public ListInfo(ListType type)
        {
            this.ListType = type;
            this.OrderedDecorator = 1;
        }

        public void Increment()
        {
            this.OrderedDecorator++;
        }
    }
}
