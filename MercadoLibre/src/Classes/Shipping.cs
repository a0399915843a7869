/*
 * Describes shipping options: a mode string, two nullable flags, untyped lists of methods and
 * tags, and a dimensions value typed as object. The loosely typed members store whatever they are
 * given, so their shape is decided by whoever fills them, and consumers must inspect the runtime
 * type before use.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class Shipping
    {
        private string _mode;
        /// <summary>
        /// Nullable flags separate an unset value (null) from an explicit false.
        /// </summary>
        private bool? _local_pick_up;
        private bool? _free_shipping;
        private List<object> _methods;
        /// <summary>
        /// Typed as object, so it may hold a string, a nested object or null; no conversion happens
        /// on set.
        /// </summary>
        private object _dimensions;
        private List<object> _tags;

        public string mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        public bool? local_pick_up
        {
            get
            {
                return _local_pick_up;
            }
            set
            {
                _local_pick_up = value;
            }
        }

        public bool? free_shipping
        {
            get
            {
                return _free_shipping;
            }
            set
            {
                _free_shipping = value;
            }
        }

        public List<object> methods
        {
            get
            {
                return _methods;
            }
            set
            {
                _methods = value;
            }
        }

        public object dimensions
        {
            get
            {
                return _dimensions;
            }
            set
            {
                _dimensions = value;
            }
        }

        public List<object> tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

    }
}
