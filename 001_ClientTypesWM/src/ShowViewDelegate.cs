namespace ClientTypesWM
{
    /// <summary>
    /// Делегат отображения представления
    /// </summary>
    /// <param name="view">Отображаемое представление</param>
    /// <param name="prepareForShowViewMethod">Делегат метода подготовки к отображению</param>
    public delegate void ShowViewDelegate(IClientView view, PrepareForShowViewDelegate prepareForShowViewMethod);

    /// <summary>
    /// Делегат метода подготовки к отображению представления
    /// </summary>
    /// <param name="view">Отображаемое представление</param>
    public delegate void PrepareForShowViewDelegate(IClientView view);
}
