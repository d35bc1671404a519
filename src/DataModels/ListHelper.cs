/*
 * Copies the list into a new ObservableCollection, so later changes to the list are not seen, and
 * a null list throws.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IOTClient.DataModels
{
    public class ListHelper
    {
        public static ObservableCollection<T> ListConvertToObservableCollection<T>(List<T> list)
        {
            return new ObservableCollection<T>(list);
        }
    }
}
