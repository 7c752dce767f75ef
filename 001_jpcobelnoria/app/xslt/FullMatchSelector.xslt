<?xml version="1.0" encoding="utf-8"?>
<!-- The rule form over a device or the current master. Field names are the paths that
     DefaultMasterInfo.save reads (A/B, A_2 for the 2nd A) with the key after a colon. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="path.xslt"/>
  <xsl:output method="html"/>

  <xsl:template match="/">
    <table class="console">
      <tr><th>項目</th><th>値</th><th>一致方式</th><th>部分一致</th><th>兄弟要素</th><th>重複不可</th></tr>
      <xsl:apply-templates select="/Root/*[name() != 'MasterInfo' and name() != 'DeviceName' and name() != 'UUID']/descendant-or-self::*"/>
    </table>
    <table class="console">
      <tr><th>作成する項目</th><th>既定値</th><th>作成</th><th>一致方式</th></tr>
      <xsl:apply-templates select="document('../conf/default.xml')/Root/*/descendant-or-self::*[not(*)]" mode="create"/>
    </table>
  </xsl:template>

  <xsl:template match="*">
    <xsl:variable name="path"><xsl:call-template name="path"/></xsl:variable>
    <tr>
      <td><xsl:value-of select="$path"/></td>
      <td><xsl:if test="not(*)"><xsl:value-of select="."/></xsl:if></td>
      <td>
        <select name="{$path}:full">
          <option value="">-</option>
          <xsl:choose>
            <xsl:when test="*">
              <xsl:call-template name="option"><xsl:with-param name="value">ArrayCheck</xsl:with-param></xsl:call-template>
              <xsl:call-template name="option"><xsl:with-param name="value">ArrayCheckOrder</xsl:with-param></xsl:call-template>
              <xsl:call-template name="option"><xsl:with-param name="value">TripleClickCheck</xsl:with-param></xsl:call-template>
              <xsl:call-template name="option"><xsl:with-param name="value">ContainerPosition</xsl:with-param></xsl:call-template>
              <xsl:call-template name="option"><xsl:with-param name="value">MatchWithSibling</xsl:with-param></xsl:call-template>
              <xsl:call-template name="option"><xsl:with-param name="value">MatchWithSibling2</xsl:with-param></xsl:call-template>
            </xsl:when>
            <xsl:otherwise>
              <xsl:call-template name="option"><xsl:with-param name="value">Full</xsl:with-param></xsl:call-template>
            </xsl:otherwise>
          </xsl:choose>
        </select>
      </td>
      <td>
        <input type="checkbox" name="{$path}:part" value="true">
          <xsl:if test="starts-with(@rule, 'Front') or starts-with(@rule, 'Rear')"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if>
        </input>
        <select name="{$path}:match">
          <xsl:call-template name="option"><xsl:with-param name="value">Front</xsl:with-param></xsl:call-template>
          <xsl:call-template name="option"><xsl:with-param name="value">Rear</xsl:with-param></xsl:call-template>
        </select>
        <input name="{$path}:text" value="{@compare}"/>
      </td>
      <td>
        <input type="hidden" name="{$path}:option" value="sibling"/>
        <input name="{$path}:sibling" value="{@sibling}"/>
      </td>
      <td>
        <input type="checkbox" name="{$path}:dupe" value="true">
          <xsl:if test="@unique = 'true'"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if>
        </input>
      </td>
    </tr>
  </xsl:template>

  <xsl:template match="*" mode="create">
    <xsl:variable name="path"><xsl:call-template name="path"/></xsl:variable>
    <tr>
      <td><xsl:value-of select="$path"/></td>
      <td><xsl:value-of select="."/></td>
      <td><input type="checkbox" name="{$path}:create" value="true"/></td>
      <td><select name="{$path}:full"><option value="">-</option><option value="Full">Full</option></select></td>
    </tr>
  </xsl:template>

  <xsl:template name="option">
    <xsl:param name="value"/>
    <option value="{$value}">
      <xsl:if test="@rule = $value"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>
      <xsl:value-of select="$value"/>
    </option>
  </xsl:template>
</xsl:stylesheet>
