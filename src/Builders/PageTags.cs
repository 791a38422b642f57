/*
 * Holds a page title and a tag list as plain get/set pairs. Both stay null until set, and the list
 * is stored by reference, not copied.
 */
using System.Collections.Generic;
namespace Builders
{
    internal class PageTags
    {
        private string title;
        private List<string> tags;

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }

        public List<string> GetTags()
        {
            return tags;
        }

        public void SetTags(List<string> value)
        {
            tags = value;
        }
    }
}
