<?xml version="1.0" encoding="utf-8"?>
<!-- The inventory's header line, over the master: the device columns, then each ruled item. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="path.xslt"/>
  <xsl:output method="text"/>
  <xsl:param name="outputdate"/>

  <xsl:template match="/">
    <xsl:value-of select="concat('出力日時,', $outputdate, '&#10;')"/>
    <xsl:text>デバイス名,取得日時,差異がある項目数</xsl:text>
    <xsl:for-each select="/Root/*[name() != 'MasterInfo']/descendant-or-self::*[@rule or @unique = 'true'][not(ancestor::*[@rule])]">
      <xsl:text>,</xsl:text>
      <xsl:call-template name="path"/>
    </xsl:for-each>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
