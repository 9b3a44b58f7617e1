/*
 * Local SQLite row for one item of a gallery, copied from an endpoint GalleryContent together with
 * the ID of the gallery it belongs to and its position in that gallery.
 */
using PeldaRen.Entities.Shared.Endpoint;
using SQLite;

namespace MiviLio.Entities
{
    [Table("DatabaseGalleryContent")]
    public class DatabaseGalleryContent
    {
        /// <summary>
        /// SQLite assigns the key on insert, so new rows built with either constructor leave it at
        /// 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long ID { get; set; }

        public long GalleryID { get; set; }
        public long FileID { get; set; }
        public long SortIndex { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Holds the raw integer from GalleryContent.ContentType, not the enum.
        /// </summary>
        public int ContentType { get; set; }

        /// <summary>
        /// galleryContent must not be null, because every other field is read from it.
        /// </summary>
        public DatabaseGalleryContent(long galleryID, long sortIndex, GalleryContent galleryContent)
        {
            GalleryID = galleryID;
            FileID = galleryContent.FileID;
            SortIndex = sortIndex;
            Caption = galleryContent.Caption;
            ContentType = galleryContent.ContentType;
        }

        /// <summary>
        /// sqlite-net needs a parameterless constructor to build rows when it reads them back.
        /// </summary>
        public DatabaseGalleryContent()
        {
        }
    }
}
