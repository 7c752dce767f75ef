<?xml version="1.0" encoding="utf-8"?>
<!-- Which device or master the rule form is about. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html"/>
  <xsl:template match="/">
    <table class="console">
      <tr><th>デバイス名</th><td><xsl:value-of select="/Root/DeviceName"/></td></tr>
      <tr><th>UUID</th><td><xsl:value-of select="/Root/UUID"/></td></tr>
      <xsl:if test="/Root/MasterInfo">
        <tr><th>マスター設定</th><td><xsl:value-of select="/Root/MasterInfo/ProjectName"/> / <xsl:value-of select="/Root/MasterInfo/Modified"/></td></tr>
      </xsl:if>
    </table>
  </xsl:template>
</xsl:stylesheet>
