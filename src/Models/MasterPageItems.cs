/*
 * Describes a menu entry by its title, its icon and the page type to open.
 */
using System;

namespace TimeInOffice.Models
{
    public class MasterPageItems
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
