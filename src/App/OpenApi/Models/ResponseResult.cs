namespace App.OpenApi.Models;

internal partial class ResponseResult
{
    private ResponseEntry _schema = new ResponseEntry();
    private bool _isFlagged;

    public ResponseEntry GetSchema()
    {
        return this._schema;
    }

    public void SetSchema(ResponseEntry schema)
    {
        this._schema = schema;
    }

    /// <summary>
    /// Returns true when the entry is not nullable. Throws if SetSchema was given null.
    /// </summary>
    public bool IsSchemaRequired()
    {
        return !this.GetSchema().GetIsNullable();
    }

    public bool GetIsFlagged()
    {
        return this._isFlagged;
    }

    public void SetIsFlagged(bool isFlagged)
    {
        this._isFlagged = isFlagged;
    }
}
