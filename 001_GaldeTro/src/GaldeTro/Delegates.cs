/*
 * Declares a coroutine-producing delegate and a generic predicate delegate.
 */
using System.Collections;

namespace GaldeTro
{
    public delegate IEnumerator CorAction();
    public delegate bool Filter<T>(T t);
}
