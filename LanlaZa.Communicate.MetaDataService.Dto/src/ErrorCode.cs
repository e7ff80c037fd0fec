/*
 * Numeric error codes for service responses. CaseNotFound is 1, and each following primary name
 * counts up by one to InvalidFileEncryption at 36, while Unknown is pinned at 1000. The second
 * group gives older aliases that share those same numbers, so an alias and its primary name are
 * equal values. Calling ToString on a shared value may return either name.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public enum ErrorCode
    {
        CaseNotFound = 1,
        CaseAuthorization,
        UpdateOutOfOrder,
        Authentication,
        AttachmentNotFound,
        InvalidFileHash,
        InvalidImage,
        DcmAuthorization,
        AttachmentAuthorization,
        StlAuthorization,
        DongleIsBlocked,
        Validation,
        ClientAuthorization,
        Authorization,
        CommentNotFound,
        InvalidCaseCommandType,
        DuplicateComment,
        CorruptedAttachment,
        InvalidCase,
        InvalidCaseBridgeType,
        AttachmentDownload,
        AttachmentUpload,
        AttachmentDelete,
        PrintableOrderFormImageNotFound,
        CompanyNotFound,
        UserNotFound,
        DcmFileFormat,
        InvalidCaseVersion,
        FileHeadersNotProvided,
        UnsupportedState,
        InvalidScanFileType,
        InvalidTypeIdTypeClass,
        NoRoleForActor,
        InvalidRole,
        IllegalAttachments,
        /// <summary>
        /// Appending new codes here keeps the existing numbers unchanged; inserting a code earlier
        /// would shift every later value.
        /// </summary>
        InvalidFileEncryption,
        Unknown = 1000,

        /// <summary>
        /// The older names of the same codes, as the metadata client still uses them.
        /// </summary>
        CaseAuthorizationFailed = CaseAuthorization,
        CaseOutOfOrderCommand = UpdateOutOfOrder,
        AuthenticationFailed = Authentication,
        DcmAuthorizationFailed = DcmAuthorization,
        AttachmentAuthorizationFailed = AttachmentAuthorization,
        StlAuthorizationFailed = StlAuthorization,
        DongleblockedExceptionErrorcode = DongleIsBlocked,
        InputValidationFailed = Validation,
        /// <summary>
        /// ClientValidationFailed maps to ClientAuthorization (13) and ValidationFailed maps to
        /// Authorization (14), not to Validation (12); InputValidationFailed is the alias equal to
        /// Validation.
        /// </summary>
        ClientValidationFailed = ClientAuthorization,
        ValidationFailed = Authorization,
        AttachmentDownloadFailed = AttachmentDownload,
        AttachmentUploadFailed = AttachmentUpload,
        AttachmentDeleteFailed = AttachmentDelete,
        CompanyNotFoundException = CompanyNotFound,
        UserNotFoundException = UserNotFound,
        DcmFileFormatInvalid = DcmFileFormat,
        StateNotSupported = UnsupportedState
    }
}
