using System;

namespace LanlaZa.Mobile.DataStructures.Attachments
{
    /// <summary>
    /// Struct used to keep track of attachments and attachment data.
    /// </summary>
    [Serializable]
    public struct AttachmentInfo : IComparable<AttachmentInfo>, IEquatable<AttachmentInfo>
    {
        /// <summary>
        /// Gets or sets the AttachmentId (which is unique for its type).
        /// </summary>
        public string AttachmentId { get; set; }

        /// <summary>
        /// Gets or sets the type of the attachment.
        /// </summary>
        public AttachmentType AttachmentType { get; set; }

        /// <summary>
        /// Gets or sets the HTTP URI.
        /// </summary>
        public Uri Href { get; set; }

        /// <summary>
        /// Gets or sets the MD5 hash of the content.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Gets or sets the original file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the case ID the attachment is associated to.
        /// </summary>
        public string CaseId { get; set; }

        /// <summary>
        /// Every constructor sets this to the current UTC time. A default instance keeps
        /// DateTime.MinValue and so sorts before any constructed one.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentInfo"/> structure.
        /// </summary>
        /// <param name="attachmentId">The Id.</param>
        /// <param name="attachmentType">Type of the attachment.</param>
        /// <param name="href">The href.</param>
        /// <param name="hash">The hash.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="caseId">The Id of the case this is associated with.</param>
        public AttachmentInfo(string attachmentId, AttachmentType attachmentType, Uri href, string hash, string fileName, string caseId)
        {
            Timestamp = DateTime.UtcNow;

            AttachmentId = attachmentId;
            AttachmentType = attachmentType;
            Href = href;
            Hash = hash;
            FileName = fileName;
            CaseId = caseId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentInfo"/> structure.
        /// This constructor is used when creating Movies to ensure that the Attachment created has the correct file extension.
        /// </summary>
        /// <param name="caseId">The case id.</param>
        /// <param name="hash">The hash.</param>
        /// <param name="attachmentType">Type of the attachment.</param>
        /// <param name="imageType">Type of the image.</param>
        public AttachmentInfo(string caseId, string hash, AttachmentType attachmentType, ImageType imageType)
        {
            Timestamp = DateTime.UtcNow;
            Href = null;

            // Each call makes a fresh GUID, so two records built from the same arguments still
            // differ in AttachmentId and compare unequal.
            AttachmentId = Guid.NewGuid().ToString();

            Hash = hash;
            CaseId = caseId;

            AttachmentType = attachmentType;

            // The file name is the generated id plus an extension matching the image type, so a
            // Png attachment gets "<id>.png".
            FileName = this.AttachmentId ?? "";
            // Any other image type leaves the file name as the bare id, with no extension.
            switch (imageType)
            {
                case ImageType.Jpeg:
                    FileName = FileName + ".jpg";
                    break;
                case ImageType.Png:
                    FileName = FileName + ".png";
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentInfo"/> structure.
        /// </summary>
        /// <param name="attachmentId">The attachment identifier.</param>
        /// <param name="attachmentType">Type of the attachment.</param>
        /// <param name="hash">The hash.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="caseId">The Id of the case this is associated with.</param>
        public AttachmentInfo(string attachmentId, AttachmentType attachmentType, string hash, string fileName, string caseId)
        {
            Timestamp = DateTime.UtcNow;

            AttachmentId = attachmentId;
            AttachmentType = attachmentType;
            Hash = hash;
            FileName = fileName;
            CaseId = caseId;
            Href = null;
        }

        /// <summary>
        /// Determines whether the two specified instances are equal.
        /// </summary>
        /// <param name="obj1">The 1st instance to compare.</param>
        /// <param name="obj2">The 2nt instance to compare.</param>
        /// <returns><c>true</c> if the two instances are equal; otherwise, <c>false</c>.</returns>
        public static bool operator ==(AttachmentInfo obj1, AttachmentInfo obj2) => obj1.Equals(obj2);

        /// <summary>
        /// Determines whether the two specified instances are not equal.
        /// </summary>
        /// <param name="obj1">The 1st instance to compare.</param>
        /// <param name="obj2">The 2nt instance to compare.</param>
        /// <returns><c>true</c> if the two instances are not equal otherwise, <c>false</c>.</returns>
        public static bool operator !=(AttachmentInfo obj1, AttachmentInfo obj2) => !obj1.Equals(obj2);

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Only a boxed AttachmentInfo can match. Null or any other type returns false before
            // the unboxing cast below.
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }
            return this.Equals((AttachmentInfo)obj);
        }

        /// <summary>
        /// Determines whether the specified <see cref="AttachmentInfo"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The other <see cref="AttachmentInfo"/> to compare.</param>
        /// <returns><c>true</c> if the specified <see cref="AttachmentInfo" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public bool Equals(AttachmentInfo other)
        {
            // Timestamp takes no part here. The string members compare ordinally and
            // case-sensitively, while Href compares as the absolute URI, unescaped and ignoring
            // case; two null links count as equal.
            return this.AttachmentId == other.AttachmentId && this.AttachmentType == other.AttachmentType && Uri.Compare(this.Href, other.Href, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0 && this.Hash == other.Hash && this.FileName == other.FileName && this.CaseId == other.CaseId;
        }

        public override int GetHashCode()
        {
            // Null members add 0, so records with unset fields still hash without throwing.
            var hash = 17;
            hash = (hash * 23) + (this.AttachmentId?.GetHashCode() ?? 0);
            hash = (hash * 23) + this.AttachmentType.GetHashCode();
            hash = (hash * 23) + (this.Href?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.Hash?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.FileName?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.CaseId?.GetHashCode() ?? 0);
            return hash;
        }

        /// <summary>
        /// Orders by creation time, which equality ignores, then by id, so two attachments made at
        /// the same moment both stay in a sorted set. Equal records created at different moments do
        /// not sort as equal.
        /// </summary>
        public int CompareTo(AttachmentInfo other)
        {
            int byTime = Timestamp.CompareTo(other.Timestamp);
            return byTime != 0 ? byTime : string.CompareOrdinal(AttachmentId, other.AttachmentId);
        }
    }
}
