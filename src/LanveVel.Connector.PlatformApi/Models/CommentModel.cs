/*
 * One comment row: ID, row number, text and associated entity type code.
 */
namespace LanveVel.Connector.PlatformApi.Models
{
    public class CommentModel
    {
        public long ID { get; set; }

        public int RowNumber { get; set; }

        public string Text { get; set; }

        public string AssociatedEntityTypeCode { get; set; }
    }
}
