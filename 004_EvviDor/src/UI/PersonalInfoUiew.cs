/*
 * Shared base for the two profile views. T is the concrete view, so BaseUiew<T> calls act on that
 * view. Awake parses the province and city JSON once, OnSpawn fills the province and age options,
 * and SelectProvince filters the city options to the chosen province.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

namespace EvviDor.UI
{
    public abstract class PersonalInfoUiew<T> : BaseUiew<T> where T : PersonalInfoUiew<T>
    {
        public Text nickName;
        public Text score;
        public Image avatar;
        public InputField signature;
        public Dropdown ageDrop;
        public Dropdown zodiacDrop;
        public Dropdown cityDrop;
        public Dropdown provinceDrop;
        public TextAsset provJson;
        public TextAsset cityJson;
        public Toggle inPublic;
        public Toggle inPrivate;

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each concrete view
        /// parses the JSON once for itself.
        /// </summary>
        private static Provinces _provinces;
        private static Cities _cities;

        protected int currPlayerId;

        protected override void Awake()
        {
            base.Awake();
            if (_provinces == null)
            {
                // JsonUtility cannot read a top-level array, so the array text is wrapped in an
                // object whose key must match the datas field.
                _provinces = JsonUtility.FromJson<Provinces>("{\"datas\":" + provJson.text + "}");
            }
            if (_cities == null)
            {
                _cities = JsonUtility.FromJson<Cities>("{\"datas\":" + cityJson.text + "}");
            }
        }

        public override void OnSpawn()
        {
            var ds = new List<Dropdown.OptionData>();
            // Options follow file order, so a province's dropdown index is also its index in
            // _provinces.datas.
            foreach (var p in _provinces.datas)
            {
                Dropdown.OptionData d = new Dropdown.OptionData()
                {
                    text = p.name
                };
                ds.Add(d);
            }
            provinceDrop.AddOptions(ds);
            ds.Clear();
            // Ages run from 1 to 50: the option at index i reads i + 1.
            for (int i = 1; i <= 50; ++i)
            {
                Dropdown.OptionData d = new Dropdown.OptionData();
                d.text = i.ToString();
                ds.Add(d);
            }
            ageDrop.AddOptions(ds);
        }

        public virtual void SetPlayer(int pid)
        {
            currPlayerId = pid;
        }
        protected void SelectProvince(int pind)
        {
            provinceDrop.value = pind;
            cityDrop.ClearOptions();
            // pind must be a valid index into the province list. Example: if that province has
            // code 13 and three cities carry provinceCode 13, cityDrop gets those three in file
            // order and a city value from 0 to 2 picks one of them.
            int povinceCode = _provinces.datas[pind].code;
            var ds = new List<Dropdown.OptionData>();
            foreach (var d in _cities.datas)
            {
                if (d.provinceCode == povinceCode)
                {
                    var c = new Dropdown.OptionData()
                    {
                        text = d.name
                    };
                    ds.Add(c);
                }
            }
            cityDrop.AddOptions(ds);
        }

        public virtual void OnClickCharacter()
        {

        }
        public void OnClickConfirm()
        {
            BaseUiew<T>.Close();
        }

        public void OnClickUploadPhoto()
        {

        }
    }

    [System.Serializable]
    public class Provinces
    {
        public List<Province> datas;
    }
    [System.Serializable]
    public class Cities
    {
        public List<City> datas;
    }
    [System.Serializable]
    public class Province
    {
        public int code;
        public string name;

    }
    [System.Serializable]
    public class City
    {
        public int code;
        public int provinceCode;
        public string name;

    }
}
