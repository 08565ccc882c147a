/*
 * Declares asynchronous library queries that take search keywords and criteria. One returns the
 * matching items as view models, and the other returns only whether any item matches.
 */
using Library.UI;
using System.Threading;
using System.Threading.Tasks;

namespace Library
{
   public interface ILibraryQuery
   {
      Task<LibraryItemViewModelCollection> GetLibraryAsync(string searchKeywords, ISearchCriteria searchCriteria, CancellationToken cancellationToken, bool isInterop);
      Task<bool> GetLibraryHasRecordsAsync(string searchKeywords, ISearchCriteria searchCriteria, CancellationToken cancellationToken, bool isInterop);
   }
}
