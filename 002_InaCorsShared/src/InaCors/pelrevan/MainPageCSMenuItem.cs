/*
 * Holds one menu entry's id, title, icon file and the page type it opens.
 */
using System;

namespace pelrevan
{
    public class MainPageCSMenuItem
    {
        public MainPageCSMenuItem()
        {
            // Default page for any entry whose initializer leaves TargetType unset.
            TargetType = typeof(MainPageCSDetail);  
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public string IconSource { get; set; }


        public Type TargetType { get; set; }
    }
}
