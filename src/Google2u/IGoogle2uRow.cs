/*
 * Lets a sheet row be read by column position or by column id.
 */
namespace Google2u
{
public interface IGoogle2uRow
{
	int Length { get; }
	string this [int i] { get; }
	string GetStringDataByIndex(int index);
	string GetStringData(string colID);
}
}
