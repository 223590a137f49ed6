/*
 * Stores settings and per-stage progress in a binary file with fixed offsets. Awake creates
 * default data when the file is missing and then loads it. Save writes the config block and then
 * one fixed-size slot per stage, and Load reads them back from the same offsets. ClearStage
 * records a clear, releases stages and saves.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveManager : Singleton<SaveManager>
{
	[Serializable]
	public class ConfigData
	{
		public bool IsTutorial1;
		public bool IsTutorial2;
		public bool IsReview;

		public bool IsBgm = true;

		/// <summary>
		/// One flag per entry of GIMMICK_TUTORIAL_STAGE_NO; Save and Load both loop over that
		/// length, so the config layout depends on it.
		/// </summary>
		public bool[]  IsGimmickTutorial = new bool[Define.GIMMICK_TUTORIAL_STAGE_NO.Length];

		public ConfigData ()
		{
		}

		public void Save (BinaryWriter w)
		{
			w.Write (IsBgm);
			w.Write (IsTutorial1);
			w.Write (IsTutorial2);
			for (int i = 0; i < Define.GIMMICK_TUTORIAL_STAGE_NO.Length; i++) {
				w.Write (IsGimmickTutorial [i]);
			}
			w.Write (IsReview);
		}

		public void Load (BinaryReader r)
		{
			IsBgm = r.ReadBoolean ();
			IsTutorial1 = r.ReadBoolean ();
			IsTutorial2 = r.ReadBoolean ();
			for (int i = 0; i < Define.GIMMICK_TUTORIAL_STAGE_NO.Length; i++) {
				IsGimmickTutorial [i] = r.ReadBoolean ();
			}
			IsReview = r.ReadBoolean ();
		}
	}

	[Serializable]
	public class StageData
	{
		public bool IsClear;
		public bool IsReleased;
		public bool IsHint;
		
		
		public StageData ()
		{
		}

		public void Save (BinaryWriter w)
		{
			w.Write (IsClear);
			w.Write (IsReleased);
			w.Write (IsHint);
		}

		public void Load (BinaryReader r)
		{
			IsClear = r.ReadBoolean ();
			IsReleased = r.ReadBoolean ();
			IsHint = r.ReadBoolean ();
		}
	}

	[Button("Save", "セーブ")]
	public int SaveButton;

	[Button("Load", "ロード")]
	public int LoadButton;

	[Button("Reset", "リセット")]
	public int ResetButton;

	/// <summary>
	/// The config takes the first 256 bytes and each stage a 16-byte slot, so stage i starts at 256
	/// + 16 * i; for example, Stage[5] starts at 336. Each block uses only a few bytes of its slot.
	/// </summary>
	static readonly int CONFIG_SIZE = 256;
	static readonly int STAGE_SIZE = 16 ;
	static readonly int STAGE_MAX = 100;

	public ConfigData Config;
	public StageData[] Stage = new StageData[STAGE_MAX];


	void Awake ()
	{
		// ファイルがなければ初期化
		if (!File.Exists (Define.SAVE_FILE)) {
			InitData ();
		}
		// ロード
		Load ();
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}



	public void Save ()
	{
		using (var fs = new FileStream(Define.SAVE_FILE, FileMode.OpenOrCreate, FileAccess.Write)) {
			using (BinaryWriter bw = new BinaryWriter (fs)) {
				var offset = 0;
 
				// Config を書き込む
				Config.Save (bw);
				offset += CONFIG_SIZE;
				
				// オフセットに移動
				bw.Seek (offset, SeekOrigin.Begin);

				foreach (var d in Stage) {
					d.Save (bw);
					offset += STAGE_SIZE;
					// オフセットに移動
					bw.Seek (offset, SeekOrigin.Begin);
				}
			}
		}
	}
	
	public void Load ()
	{
		using (var fs = new FileStream(Define.SAVE_FILE, FileMode.Open, FileAccess.Read)) {
			using (BinaryReader br = new BinaryReader(fs)) {
				var offset = 0;
     
				// Config を読み込み
				// 範囲に気を付けて
				Config.Load (br);
				offset += CONFIG_SIZE;
				// Seeking after each block skips the unused bytes, so every read starts at its
				// slot.
				fs.Seek (offset, SeekOrigin.Begin);
				
				foreach (var d in Stage) {
					d.Load (br);
					offset += STAGE_SIZE;
					fs.Seek (offset, SeekOrigin.Begin);
				}
			}
		}

	}

	// セーブデータを初期化
	void Reset ()
	{
		Config = new ConfigData ();
		Stage = new StageData[STAGE_MAX];
		for (int i = 0; i < STAGE_MAX; i++) {
			Stage[i] = new StageData ();
		}
	}

	/// <summary>
	/// Stage numbers index Stage directly, so only Stage[1] starts released.
	/// </summary>
	public void InitData ()
	{
		Reset ();
		Config.IsBgm = true;
		Stage [1].IsReleased = true;
		Save ();
	}

	/// <summary>
	/// Stage 1 releases stage 2, and stage 2 releases stages 3 to 10. Higher stages count clears
	/// within their block of ten, clipped at MAX_STAGE.
	/// </summary>
	public void ClearStage (int stage_no)
	{
		Stage [stage_no].IsClear = true;
		if (stage_no == 1) {
			Config.IsTutorial1 = true;
			Stage [2].IsReleased = true;
		} else if (stage_no == 2) {
			Config.IsTutorial2 = true;
			for (int i = 3; i <= 10; i++) {
				Stage [i].IsReleased = true;
			}
		} else if (stage_no <= Define.MAX_STAGE) {
			// Example: stage 17 gives index 1 and block 11 to 20. With at least 7 of those
			// cleared, stages 21 to 30 and Stage[START_BONUS_STAGE + 1] are released. A shorter
			// final block of 5 needs 4 clears, since 3.5 rounds up.
			int index = ((stage_no - 1) / 10);
			int start = index * 10 + 1;
			int end = (index + 1) * 10;
			if (end >= Define.MAX_STAGE) {
				end = Define.MAX_STAGE;
			}

			int count = 0;
			for (int i = start; i <= end; i++) {
				if (Stage [i].IsClear) {
					count++;
				}
			}

			if (count >= (end - start + 1) / 10f * 7f) {
				start += 10;
				end += 10;
				if (end >= Define.MAX_STAGE) {
					end = Define.MAX_STAGE;
				}

				// When the next block would begin past MAX_STAGE, no regular stage is released,
				// but the bonus stage still is.
				if (start <= Define.MAX_STAGE) {
					for (int i = start; i <= end; i++) {
						Stage [i].IsReleased = true;
					}
				}
				Stage [Define.START_BONUS_STAGE + index].IsReleased = true;
			}
		}

		Save ();
	}
}
