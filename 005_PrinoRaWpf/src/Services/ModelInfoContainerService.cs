/*
 * Forwards model-info lookups by name to the static ModelInfoContainer behind an interface.
 */
using LibLbx;



namespace PrinoRa.Wpf.Services;

/// <summary>

/// ラベルモデルサイズ情報コンテナを取扱うあるいはブリッジするためのクラス

/// </summary>

public class ModelInfoContainerService : IModelInfoContainerService

{

    public IModelInfo Get(string name)

    {

        return ModelInfoContainer.Get(name);

    }
}
