/*
 * Declares a single asynchronous operation that creates an annotation.
 */
using System.Threading.Tasks;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IAnnotations
    {
        Task CreateAnnotation(Annotation annotation);
    }
}
