[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
public delegate void AddPictureCompletedEventHandler(object sender, AddPictureCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
public delegate void AddXmlExportCompletedEventHandler(object sender, AddXmlExportCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
public delegate void DeleteLogiKalExportCompletedEventHandler(object sender, DeleteLogiKalExportCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
public delegate void DoesPictureExistsCompletedEventHandler(object sender, DoesPictureExistsCompletedEventArgs e);
