/*
 * Lists the states and failure reasons an import can report, from upload and content validation
 * through archiving and loading.
 */
namespace Evritor.Reviewer.Services.Enumerations {
    /// <summary>
    /// No member has an explicit value, so they number from 0 in order: UploadComplete is 0 and
    /// BulkInsertError is 26. Inserting or reordering members shifts every later number.
    /// </summary>
    public enum ImportStatusMessage {
        UploadComplete,
        ValidatingUhhContent,
        ValidatingPkdContent,        
        FileValidated,
        ArchivingFile,
        FileArchived,
        FileLoadComplete,
        InvalidFile,
        NoDataValues,
        NoDataValuesOrMessages,
        IncorrectUploadOrder,
        PrematureEOF,
        DiskFull,
        DatabaseFull,
        PkdFilesNotSupported,
        AnnotationImported,
        AuditLogComplete,
        ArchivingError,
        FileLoadCompleteNoData,
        FileLoadCompleteButCorrupted,
        FileLoadCompleteOneTimeStamp,
        AnnotationNotImported,
        AmbiguousAnnotationNotImported,
        FileNameIssue,
        FutureTime,
        DuplicateDataImport,
        BulkInsertError
    }
}
