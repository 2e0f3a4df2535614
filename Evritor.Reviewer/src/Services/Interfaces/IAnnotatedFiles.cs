/*
 * Adds an annotation to the file at a given path, asynchronously.
 */
using System;
using System.Threading.Tasks;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IAnnotatedFiles
    {
        Task AddAnnotationToFile(Annotation annotation, String path);
    }
}
