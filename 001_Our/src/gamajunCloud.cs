// The namespace of the cloud layer's own helpers, which two UI files alias (GJ) without using
// anything from it; declared empty.
namespace gamajunCloud
{
}
