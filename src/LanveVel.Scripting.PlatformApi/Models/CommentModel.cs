/*
 * Data carrier for one comment: a 64-bit ID, a row number, its text and an associated entity type
 * code.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class CommentModel
    {
        public Int64 ID { get; set; }

        public Int32 RowNumber { get; set; }

        public String Text { get; set; }

        public String AssociatedEntityTypeCode { get; set; }
    }
}
