/*
 * A plain data holder for one named set of document protection settings: an owner password, a user
 * password, an advanced-config switch and eight permit flags. Each property reads and writes its
 * backing field directly, with no checks and no change notification.
 */
namespace anyPDF.Models
{
    /// <summary>
    /// With no constructor, a new instance has both passwords and the name null and every flag
    /// false, so a caller must set each permission it wants to allow.
    /// </summary>
    public class DocumentProtection
    {
        private string name;
        private string ownerPassword;
        private bool advancedConfig;
        private string userPassword;
        private bool permitAccessibilityExtractContent;
        private bool permitAnnotations;
        private bool permitAssembleDocument;
        private bool permitExtractContent;
        private bool permitFormsFill;
        private bool permitFullQualityPrint;
        private bool permitModifyDocument;
        private bool permitPrint;

        /// <summary>
        /// Name is stored as given, with no null or uniqueness check here.
        /// </summary>
        public string Name { get => name; set => name = value; }
        public string OwnerPassword { get => ownerPassword; set => ownerPassword = value; }
        public bool AdvancedConfig { get => advancedConfig; set => advancedConfig = value; }
        public string UserPassword { get => userPassword; set => userPassword = value; }
        public bool PermitAccessibilityExtractContent { get => permitAccessibilityExtractContent; set => permitAccessibilityExtractContent = value; }
        public bool PermitAnnotations { get => permitAnnotations; set => permitAnnotations = value; }
        public bool PermitAssembleDocument { get => permitAssembleDocument; set => permitAssembleDocument = value; }
        public bool PermitExtractContent { get => permitExtractContent; set => permitExtractContent = value; }
        public bool PermitFormsFill { get => permitFormsFill; set => permitFormsFill = value; }
        public bool PermitFullQualityPrint { get => permitFullQualityPrint; set => permitFullQualityPrint = value; }
        public bool PermitModifyDocument { get => permitModifyDocument; set => permitModifyDocument = value; }
        public bool PermitPrint { get => permitPrint; set => permitPrint = value; }
    }
}
