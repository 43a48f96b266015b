/*
 * Loads a CSV data table, preferring a file under applicationTxtDir and falling back to a bundled
 * text asset with the same name, then hands the reader to ParseCSVData for subclasses to read.
 * SaveDataToLocal writes new bytes to that file, reloads them and records a flag.
 */
using UnityEngine;
using System.Text;
using System.IO;

namespace fortress{
	public class GDS_CSV : GDS {
		public bool bInitOK;
		protected string FILE_SUFFIX_CSV = ".csv";

		public GDS_CSV(){

		}
		public override string GetFileName(){
			return "csvDefault";
		}
		public override string getFullFilePath(){
			return applicationTxtDir + "/" + GetFileName() + FILE_SUFFIX_CSV;
		}
		/// <summary>
		/// The base version reads nothing, so subclasses override it to fill their own data.
		/// </summary>
		protected virtual void ParseCSVData(CSVReader csvReader){

		}

		public bool IsGDSFileExist(){
			string path = this.getFullFilePath();
			if (File.Exists(path)) {
				return true;
			}
			return false;
		}
		public void LoadDataFromLocal(){
			string path = this.getFullFilePath();
			FileInfo fileInfo = new FileInfo(path);
			// The bundled asset is used only when no local file exists; if that asset is also
			// null, bInitOK keeps its old value.
			if (!fileInfo.Exists) {
				TextAsset text = TextureMgrCS.instance().LoadText(this.GetFileName(), TexturePath.DATA);
				if (text != null) {
					CSVReader csvReader = new CSVReader(Encoding.Default, text.text);
					csvReader.HasHeaderRow = true;
					this.ParseCSVData(csvReader);
					csvReader.Dispose();
					this.bInitOK = true;
				}
			} 
			else {
				CSVReader csvReader = new CSVReader(path);
				csvReader.HasHeaderRow = true;
				this.ParseCSVData(csvReader);
				csvReader.Dispose();
				this.bInitOK = true;
			}
		}

		public void SaveDataToLocal(byte[] bytes, bool load2RAM, bool bReload){
			UnityEngine.Debug.Log("gds csv path------:"+this.getFullFilePath());
			if (this.writeToFileCSV(bytes, this.getFullFilePath())){
				this.LoadDataFromLocal();
				// The flag key joins the file name, world id and race id, e.g. "csvDefault_3_1"
				// for world 3 and race 1. It is set only when writeToFileCSV returns true.
				FlagsCS.instance().SetValue(this.GetFileName() + "_" + this.getWorldId()+"_"+Datas.instance().getRaceId(), true);
			}
		}
	}
}
