/*
 * Lets the user pick a language for a TextSingleField that holds a two-letter language code. The
 * constructor fills a code-to-name table and adds one list item per entry; the list is a sorted
 * drop-down whose items show names. DataBind selects the item whose name matches the field's code,
 * and a new selection writes that item's code back into the field. The _binding flag is raised
 * during DataBind so that the selection change it causes is not written back. An empty field value
 * is replaced with "en" when bound.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Language selection list bound to a TextSingleField.
	/// </summary>
	public class LangTextSingleListBox : System.Windows.Forms.ComboBox
	{
		#region LanguageItem
		/// <summary>
		/// One list entry: Value is the lowercase code written into the field. ToString returns the
		/// name, which the combo box displays and sorts by.
		/// </summary>
		private class LanguageItem
		{
			private string _value;
			private string _display;

			public LanguageItem(string val, string disp)
			{
				// Codes are stored in lowercase, which matches the lowercase lookup in DataBind; a
				// null code throws here.
				_value = val.ToLower();
				_display = disp;
			}

			public string Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public string Display
			{
				get { return _display; }
				set { _display = value; }
			}

			public override string ToString()
			{
				return Display;
			}
		}
		#endregion


		private TextSingleField _fld = null;
		/// <summary>
		/// True only inside DataBind, so OnSelectedValueChanged ignores the selection change that
		/// binding causes.
		/// </summary>
		private bool _binding = false;
		/// <summary>
		/// Maps each code to its display name. DataBind looks names up in it, and LoadMappings
		/// turns its entries into list items.
		/// </summary>
		private System.Collections.Specialized.StringDictionary _mappings = null;
		private System.ComponentModel.IContainer components = null;

		public LangTextSingleListBox()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			
			// Items must exist before any DataBind, because binding selects an item by its display
			// name.
			LoadMappings();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			// 
			// LangTextSingleListBox
			// 
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Sorted = true;
		}
		#endregion

		private void LoadMappings()
		{
			// StringDictionary keys are case-insensitive, and each code below appears once; a
			// repeated key would overwrite the earlier name. Names must also stay distinct, since
			// DataBind selects by name. The list is sorted, so the order in which entries are
			// added does not matter.
			_mappings = new StringDictionary();

			_mappings["aa"] = "Afar";
			_mappings["ab"] = "Abkhazian";			
			_mappings["af"] = "Afrikaans";
			_mappings["am"] = "Amharic";
			_mappings["ar"] = "Arabic";
			_mappings["as"] = "Assamese";
			_mappings["ay"] = "Aymara";
			_mappings["az"] = "Azerbaijani";

			_mappings["ba"] = "Bashkir";
			_mappings["be"] = "Byelorussian";
			_mappings["bg"] = "Bulgarian";
			_mappings["bh"] = "Bihari";
			_mappings["bi"] = "Bislama";
			_mappings["bn"] = "Bengali";
			_mappings["bo"] = "Tibetan";
			_mappings["br"] = "Breton";
	
			_mappings["ca"] = "Catalan";
			_mappings["co"] = "Corsican";
			_mappings["cs"] = "Czech";
			_mappings["cy"] = "Welsh";
			
			_mappings["da"] = "Danish";
			_mappings["de"] = "German";			
			_mappings["dz"] = "Bhutani";
			
			_mappings["en"] = "English";	
			_mappings["eo"] = "Esperanto";
			_mappings["es"] = "Spanish";
			_mappings["et"] = "Estonian";
			_mappings["eu"] = "Basque";
	
			_mappings["fa"] = "Persian";
			_mappings["fi"] = "Finnish";
			_mappings["fj"] = "Fiji";
			_mappings["fo"] = "Faroese";
			_mappings["fr"] = "French";
			_mappings["fy"] = "Frisian";
			
			_mappings["ga"] = "Irish";
			_mappings["gd"] = "Scots Gaelic";
			_mappings["gl"] = "Galician";
			_mappings["gn"] = "Guarani";
			_mappings["gu"] = "Gujarati";
			
			_mappings["ha"] = "Hausa";
			_mappings["he"] = "Hebrew";
			_mappings["hi"] = "Hindi";
			_mappings["hr"] = "Croatian";
			_mappings["hu"] = "Hungarian";
			_mappings["hy"] = "Armenian";
			
			_mappings["ia"] = "Interlingua";
			_mappings["id"] = "Indonesian";
			_mappings["ie"] = "Interlingue";
			_mappings["ik"] = "Inupiak";
			_mappings["is"] = "Icelandic";
			_mappings["it"] = "Italian";
			_mappings["iu"] = "Inuktitut";
			
			_mappings["ja"] = "Japanese";
			_mappings["jw"] = "Javanese";

			_mappings["ka"] = "Georgian";
			_mappings["kk"] = "Kazakh";
			_mappings["kl"] = "Greenlandic";
			_mappings["km"] = "Cambodian";
			_mappings["kn"] = "Kannada";
			_mappings["ko"] = "Korean";			
			_mappings["ks"] = "Kashmiri";
			_mappings["ku"] = "Kurdish";
			_mappings["ky"] = "Kirghiz";
			
			_mappings["la"] = "Latin";
			_mappings["ln"] = "Lingala";
			_mappings["lo"] = "Laothian";
			_mappings["lt"] = "Lithuanian";
			_mappings["lv"] = "Latvian";
			
			_mappings["mg"] = "Malagasy";
			_mappings["mi"] = "Maori";
			_mappings["mk"] = "Macedonian";
			_mappings["ml"] = "Malayalam";
			_mappings["mn"] = "Mongolian";
			_mappings["mo"] = "Moldavian";
			_mappings["mr"] = "Marathi";
			_mappings["ms"] = "Malay";
			_mappings["mt"] = "Maltese";
	
			_mappings["my"] = "Burmese";
			
			_mappings["na"] = "Nauru";
			_mappings["ne"] = "Nepali";
			_mappings["nl"] = "Dutch";
			_mappings["no"] = "Norwegian";
			
			_mappings["oc"] = "Occitan";
			_mappings["om"] = "Oromo";
			_mappings["or"] = "Oriya";
			
			_mappings["pa"] = "Punjabi";
			_mappings["pl"] = "Polish";
			_mappings["ps"] = "Pashto";
			_mappings["pt"] = "Portuguese";
			
			_mappings["qu"] = "Quechua";
			
			_mappings["rm"] = "Rhaeto-Romance";
			_mappings["rn"] = "Kirundi";
			_mappings["ro"] = "Romanian";
			_mappings["ru"] = "Russian";
			_mappings["rw"] = "Kinyarwanda";
	
			_mappings["sa"] = "Sanskrit";
			_mappings["sd"] = "Sindhi";
			_mappings["sg"] = "Sangho";
			_mappings["sh"] = "Serbo-Croatian";
			_mappings["si"] = "Sinhalese";
			_mappings["sk"] = "Slovak";
			_mappings["sl"] = "Slovenian";
			_mappings["sm"] = "Samoan";
			_mappings["sn"] = "Shona";
			_mappings["so"] = "Somali";
			_mappings["sq"] = "Albanian";
			_mappings["sr"] = "Serbian";
			_mappings["ss"] = "Siswati";
			_mappings["st"] = "Sesotho";
			_mappings["su"] = "Sudanese";
			_mappings["sv"] = "Swedish";
			_mappings["sw"] = "Swahili";
	
			_mappings["ta"] = "Tamil";
			_mappings["te"] = "Tegulu";
			_mappings["tg"] = "Tajik";
			_mappings["th"] = "Thai";
			_mappings["ti"] = "Tigrinya";
			_mappings["tk"] = "Turkmen";
			_mappings["tl"] = "Tagalog";
			_mappings["tn"] = "Setswana";
			_mappings["to"] = "Tonga";
			_mappings["tr"] = "Turkish";
			_mappings["ts"] = "Tsonga";
			_mappings["tt"] = "Tatar";
			_mappings["tw"] = "Twi";
			
			_mappings["ug"] = "Uigur";
			_mappings["uk"] = "Ukrainian";
			_mappings["ur"] = "Urdu";
			_mappings["uz"] = "Uzbek";
			
			_mappings["vi"] = "Vietnamese";
			_mappings["vo"] = "Volapuk";
			
			_mappings["wo"] = "Wolof";
			
			_mappings["xh"] = "Xhosa";
			
			_mappings["yi"] = "Yiddish";
			_mappings["yo"] = "Yoruba";
			
			_mappings["za"] = "Zhuang";
			_mappings["zh"] = "Chinese";
			_mappings["zu"] = "Zulu";

			// Finally, set the items in the combobox...
			foreach (string key in _mappings.Keys)
				this.Items.Add(new LanguageItem(key, _mappings[key]));
		}


		
		

		/// <summary>
		/// Gets/Sets the TextSingleField data source for this language component
		/// </summary>
		public TextSingleField DataSource
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _fld; }
			[System.Diagnostics.DebuggerStepThrough]
			set 
			{ 
				// Reference comparison: assigning the same field again does not rebind.
				if (value != _fld)
				{
					_fld = value;
					DataBind(); 
				}
			}
		}

		public void DataBind()
		{
			_binding = true;

			// Clearing first leaves nothing shown when no field is bound.
			this.Text = "";
			if (_fld != null)
			{
				// special case, if the language is empty, default select to English...
				if (_fld.Value.ToString().Length == 0)
				{
					// Binding writes "en" into the field itself, so an empty value becomes English
					// in the data, not only in the display.
					_fld.Value = "en";
				} 

				// Example: field value "FR" is lowered to "fr" and looked up as "French", and
				// setting Text to that name selects the matching item.
				this.Text = _mappings[_fld.Value.ToString().ToLower()];
			}
			
			_binding = false;
		}

		protected override void OnSelectedValueChanged(EventArgs e)
		{
			if (_fld != null && !_binding)
			{
				// Writes the selected item's lowercase code, so a user's choice reaches the field
				// as soon as the selection changes.
				_fld.Value = ((LanguageItem)this.SelectedItem).Value;
			}
		
			// The base call raises SelectedValueChanged for listeners after the field has been
			// updated.
			base.OnSelectedValueChanged (e);
		}
	}
}
