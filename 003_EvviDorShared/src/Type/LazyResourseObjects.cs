/*
 * Loads every asset of type T under a Resources path the first time objects is read, then returns
 * the cached array. SetPath only changes the stored path and does not drop an array that is
 * already loaded.
 */
using UnityEngine;
using System;

namespace EvviDor.Shared.Type
{
    public class LazyResourseObjects<T> where T : UnityEngine.Object
    {
        private string _path;
        private T[] _objects;

        public LazyResourseObjects(string path)
        {
            _path = path;
        }

        public T[] objects
        {
            get
            {
                if (_objects == null)
                    _objects = Resources.LoadAll<T>(_path);
                return _objects;
            }
        }

        public void SetPath(string path)
        {
            _path = path;
        }
    }
}
