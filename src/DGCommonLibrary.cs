// Declared so that `using DGCommonLibrary.UI;` resolves; no name from it is used.
namespace DGCommonLibrary.UI
{
}
