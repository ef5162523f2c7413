/*
 * Keeps extra label color combinations in a JSON file in the application data directory, nested by
 * model name and by a "NewMediaId:{id}" key. The constructor makes sure the file exists, writing
 * an empty document when none can be read. GetMediaColorFromFile reads the file and turns the
 * stored hex strings into LabelColorCombination values through LabelColorGenerator.
 * AddOrChangeMediaColorInfo reads the whole document, merges one entry and writes the whole
 * document back. Every call re-reads the file rather than caching it, and both reading and writing
 * run inside WaitSignal.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrinoRa.Wpf.Services;

public class AddMediaColorService : MutexHandlingBase, IAddMediaColorService
{
	protected override string MutexName => "PrinoRa.Wpf.Accessing.AddMediaColorInfoFile";
	
	private readonly string _fileName = "AddMediaColorInfo.json";
	private readonly string _filePath;
	private readonly System.Drawing.ColorConverter _converter;

	public AddMediaColorService(IDirectoryPathService directoryPathService)
	{
		_converter = new System.Drawing.ColorConverter();
		_filePath = Path.Combine(directoryPathService.GetApplicationDataDirPath(), _fileName);

		var mediaColorInfo = GetMediaColorInfo();
		

		// A null result covers both a missing file and one that failed to parse, so an unreadable
		// file is replaced here by an empty document.
		if(mediaColorInfo == null)
		{
			mediaColorInfo = new AddMediaColorInfo
			{
				AddColorInfo = []
			};
			WriteMediaColorInfo(mediaColorInfo);
		}
	}

	/// <summary>入力されたモデル名、メディアIDに対する色設定一覧を取得する</summary>
	/// <param name="modelName">モデル名</param>
	/// <param name="mediaId">メディアID（ｘ方向テープ長）</param>
	/// <returns>該当する色設定一覧</returns>
	public List<LabelColorCombination>? GetMediaColorFromFile(string modelName,int mediaId)
	{
		if(string.IsNullOrEmpty(modelName))
		{
			return null;
		}

		var data = GetMediaColorInfo();
		if(data == null || data.AddColorInfo.Count == 0)
		{
			return null;
		}

		var keyName = $"NewMediaId:{mediaId}";

		// Returns null when the model is absent or has no media entries, or when the key for this
		// media ID is absent or its list is empty.
		if(!data.AddColorInfo.TryGetValue(modelName,out var colorInfo) || colorInfo?.Count == 0 || !colorInfo!.TryGetValue(keyName,out var temp) || temp?.Count == 0)
		{
			return null;
		}

		var result = new List<LabelColorCombination>();
		foreach(var item in temp!)
		{
			// The strings are parsed as "#AARRGGBB" values like those ColorToHex writes; a string
			// the converter rejects throws out of this method, since nothing here catches it.
			var  inkColor = (System.Drawing.Color)_converter.ConvertFromString(item.NewInkColor);
			var paperColor = (System.Drawing.Color)_converter.ConvertFromString(item.NewPaperColor);
			var multiInkColor = item.NewMultiColor == null ? (System.Drawing.Color?)null : (System.Drawing.Color)_converter.ConvertFromString(item.NewMultiColor);

			// Ink and overprint colors pass true and the paper color passes false to the same
			// generator.
			var newInkColor = LabelColorGenerator.GenerateInkAndPaperColor(inkColor,true);
			var newPaperColor = LabelColorGenerator.GenerateInkAndPaperColor(paperColor,false);
			var newMultiInkColor = multiInkColor.HasValue ? LabelColorGenerator.GenerateInkAndPaperColor(multiInkColor.Value,true) : null;

			var labelColorInfo = new LabelColorCombination(newInkColor,newPaperColor,null,newMultiInkColor);
			result.Add(labelColorInfo);
		}

		return result;
	}


	/// <summary>追加色情報を新規追加または、更新をする</summary>
	/// <param name="modelName">モデル名</param>
	/// <param name="mediaId">メディアID</param>
	/// <param name="info">ラベル色情報</param>
	/// <returns>成功：true/失敗：false</returns>
	public bool AddOrChangeMediaColorInfo(string modelName,int mediaId,AddMediaColorCombination info)
	{
		if(string.IsNullOrEmpty(modelName))
		{
			return false;
		}

		var data = GetMediaColorInfo();

		if(data == null)
		{
			return false;
		}

		// Guards against a file whose AddColorInfo was stored as null.
		data.AddColorInfo ??= [];

		var keyName = $"NewMediaId:{mediaId}";

		// モデルが登録されていない場合は、モデルごと追加で編集
		if(!data.AddColorInfo.TryGetValue(modelName,out var regMediaId))
		{
			data.AddColorInfo.Add(modelName,new Dictionary<string,List<AddMediaColorCombination>>()
			{
				{ keyName,[ info ] }
			}
			);
		}
		//モデルが登録されている場合、メディアIDの確認
		else
		{
			// メディアIDが登録されていない場合、モデル内にメディアIDを追加
			if(!regMediaId.TryGetValue(keyName,out var regColorInfo))
			{
				regMediaId.Add(keyName,[ info ]);
			}
			//メディアIDが登録済みの場合、色情報を設定
			else
			{
				//色情報が登録されいない場合、すでに登録されている色情報に新規色情報を追加
				if(!regColorInfo.Any(x => x.DisplayName == info.DisplayName))
				{
					regColorInfo.Add(info);
				}
				else
				{
					regColorInfo[regColorInfo.FindIndex(x => x.DisplayName == info.DisplayName)] = info;
				}
			}
		}
		
		// The merged document is always written back in full, and the result is that write's
		// success.
		return WriteMediaColorInfo(data);
	}

	/// <summary>追加色情報を書き込む</summary>
	private bool WriteMediaColorInfo(AddMediaColorInfo info)
	{
		var ret = false;

		// ret is read after WaitSignal returns and is true only if the serialization and write
		// inside the callback completed.
		WaitSignal(() =>
		{
			try
			{
				//インデント付きシリアライズ変換設定
				var jsonOptions = new JsonSerializerOptions()
				{
					WriteIndented = true,
				};
				var template = JsonSerializer.Serialize(info,jsonOptions);

				// Replaces the entire file contents.
				File.WriteAllText(_filePath,template);
				ret = true;
			}
			catch 
			{
				//出力失敗
				ret = false;
				//例外が発生した場合は処理をスルー
			}
		});

		return ret;
	}

	private AddMediaColorInfo? GetMediaColorInfo()
	{
		if(!File.Exists(_filePath))
		{
			return null;
		}

		// Property names match regardless of case, and JSON comments in a hand-edited file are
		// skipped.
		var serializerOptions = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip
		};

		AddMediaColorInfo? info = null;
		WaitSignal(() =>
		{
			try
			{
				using(var fs = new FileStream(_filePath,FileMode.Open))
				{
					// The async deserializer is waited on synchronously with Result while the
					// stream is open.
					info = JsonSerializer.DeserializeAsync<AddMediaColorInfo>(fs,serializerOptions)
						.Result;
				}
			}
			catch
			{
				// Any failure, including malformed JSON or a locked file, yields null rather than
				// an exception.
				info = null;
			}
		});
		
		return info;
	}
}
