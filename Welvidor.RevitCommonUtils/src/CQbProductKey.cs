using System;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Composite key for searching PQ base. Composite key includes pair of part Id and part class Id.
    /// </summary>
    public class CQbProductKey
    {
        /// <summary>
        /// Creates CQbProductKey instanse.
        /// </summary>
        /// <param name="id">Product id</param>
        /// <param name="pcId">Part class Id</param>
        /// <exception cref="System.ArgumentNullException">
        /// id is null or empty
        /// </exception>
        public CQbProductKey(string id, int pcId)
        {
            // Empty counts as missing too, so a constructed key always has a non-empty id; pcId is
            // not checked.
            if (string.IsNullOrEmpty(id))
            {
                // Empty ids also raise ArgumentNullException, not ArgumentException.
                throw new ArgumentNullException("id");
            }
            this.id = id;
            this.partClassId = pcId;
        }

        /// <summary>
        /// Creates empty CQbProductKey instanse
        /// </summary>
        public CQbProductKey()
        {
            // The empty key keeps id non-null but empty, which the other constructor refuses, so
            // an empty id marks a key not built from a product.
            this.id = string.Empty;
            this.partClassId = -1;
        }

        /// <summary>
        ///  Gets or sets product id.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets part class Id.
        /// </summary>
        public int partClassId { get; set; }
    }
}
