/*
 * A DataStore loads its XAML resource into itself when constructed and, on success, registers with
 * the process-wide DataStoreGlobalStorage singleton through a weak reference. The singleton's
 * OnPropertyChanged passes a property name to each registered store still alive, which raises its
 * own PropertyChanged. Loading is true only around LoadComponent, and AssignementAllowed is false
 * while a load runs and at least one store is registered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Expression.Blend.DataStore.DataStore
{
    public class DataStoreGlobalStorage
    {
        public static DataStoreGlobalStorage Singleton;
        /// <summary>
        /// Weak references let stores be collected; dead entries are skipped but never removed.
        /// </summary>
        private List<WeakReference> registrar;
        public bool Loading
        {
            get;
            set;
        }

        public DataStoreGlobalStorage()
        {
            registrar = new List<WeakReference>();
        }

        static DataStoreGlobalStorage()
        {
            Singleton = new DataStoreGlobalStorage();
        }

        public void Register(DataStore dataStore)
        {
            registrar.Add(new WeakReference(dataStore));
        }

        public void OnPropertyChanged(string property)
        {
            foreach (WeakReference r in registrar)
            {
                // The null-conditional call covers a target collected between IsAlive and Target.
                if (r.IsAlive)
                    (r.Target as DataStore)?.FirePropertyChanged(property);
            }
        }

        public bool AssignementAllowed
        {
            get
            {
                if (Loading && registrar.Count > 0)
                    return false;
                else
                    return true;
            }
        }
    }

    public class DataStore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        public void FirePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public DataStore()
        {
            try
            {
                var uri = new Uri("/Rtx64ControlPanel;component/DataStore/DataStore/DataStore.xaml", UriKind.Relative);
                // A missing resource means no load and no registration.
                if (System.Windows.Application.GetResourceStream(uri) != null)
                {
                    DataStoreGlobalStorage.Singleton.Loading = true;
                    System.Windows.Application.LoadComponent(this, uri);
                    DataStoreGlobalStorage.Singleton.Loading = false;
                    // Registering after the load means the first store loads with an empty
                    // registrar, so assignment stays allowed; a second store loads with a count of
                    // 1 and is refused.
                    DataStoreGlobalStorage.Singleton.Register(this);
                }
            }

            catch (Exception)
            {
                // On failure Loading is reset and the store is not registered.
                DataStoreGlobalStorage.Singleton.Loading = false;
            }
        }
    }
}
