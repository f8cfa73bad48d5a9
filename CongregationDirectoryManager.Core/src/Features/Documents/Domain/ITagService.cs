/*
 * Tag catalogue: list with counts, get or create by name, rename, set or clear color, delete.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface ITagService
{
    IReadOnlyList<TagWithCount> List();

    Tag GetOrCreate(string name);

    void Rename(int id, string name);

    void SetColor(int id, string? color);

    void Delete(int id);
}
